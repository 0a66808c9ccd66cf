using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Http;
using Google.Apis.Plus.v1;
using Google.Apis.Plus.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;

namespace GoogleServicesAPI
{
    /// <summary>
    ///     Represents a client for Google's Authentication service.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is intended for straight-forward scenarios where the OAuth credentials is generated off of a backend
    /// service that is then passed to a client side process for authentication and consumption of Google resources.
    /// </para>
    /// <para>This class leverages the <a href="https://github.com/google/google-api-dotnet-client">Google .Net API client
    /// libraries</a> behind the scenes.</para>
    /// </remarks>
    public class GoogleAuth
    {
        /// <summary>
        ///     This constant is used during user credentials centric operations as a means by which the Google .Net API client
        ///     libraries identifies the storage data by which to pull previously authorized credentials.
        /// </summary>
        private const string DataStoreUserId = null;

        /// <summary>
        ///     This constant is used by certain code blocks, in conjunction with try-catch blocks, that desire for operation
        ///     canceled exceptions to be suppressed.
        /// </summary>
        private const bool SuppressOperationCanceledExceptions = true;

        /// <summary>
        ///     Lock used to prevent race-condition when <see cref="LastException" /> is written to.
        /// </summary>
        private readonly object _lastExceptionLock = new object();

        /// <summary>
        ///     Stores Google secrets used to further authentication of the requests.
        /// </summary>
        /// <remarks>
        ///     The Google client secrets can be acquired via <a href="https://console.developers.google.com/">Google's Developer
        ///     Console</a> by creating a new project, creating OAuth credentials for the project, and downloading the resultant
        ///     Json file.
        /// </remarks>
        private readonly ClientSecrets _clientSecretsPrimary = new ClientSecrets();

        /// <summary>
        ///     Stores Google secrets used to further authentication of the requests.
        /// </summary>
        /// <remarks>
        ///     This second <see cref="ClientSecrets" /> instance is intended to provide a backup to the primary
        ///     <see cref="ClientSecrets" /> instance.
        /// </remarks>
        private readonly ClientSecrets _clientSecretsSecondary = new ClientSecrets();
        private string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";
        /// <summary>
        ///     Contains the Google Plus profile data from the authorized Google user.
        /// </summary>
        private Person _googleProfile;

        /// <summary>
        ///     Contains the authorized requests sent to Google.
        /// </summary>
        private UserCredential _userCredential;

        /// <summary>
        ///     Contains the scopes which represent the Google resources to authorize for use.
        /// </summary>
        private readonly IEnumerable<string> _scopes;

        /// <summary>
        ///     Contains the last exception that resulted from a request to Google.
        /// </summary>
        private Exception _lastException;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GoogleAuth" /> class.
        /// </summary>
        /// <param name="clientIdentifier">The Google client identifier.</param>
        /// <param name="clientSecret">The Google client secret.</param>
        /// <param name="scopes">The scopes.</param>
        /// <param name="accessToken">The access token.</param>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="accessTokenIssued">The access token issued.</param>
        /// <param name="accessTokenExpiry">The access token expiry.</param>
        /// <param name="backupClientIdentifier">The backup Google client identifier.</param>
        /// <param name="backupClientSecret">The backup Google client secret.</param>
        /// <param name="backupTokenServerUri">The backup token server URI.</param>
        /// <param name="apiKey">The Google API key.</param>
        public GoogleAuth(string clientIdentifier, string clientSecret, IEnumerable<string> scopes, string accessToken = null,
            string refreshToken = null, DateTime? accessTokenIssued = null, DateTime? accessTokenExpiry = null,
            string backupClientIdentifier = null, string backupClientSecret = null, Uri backupTokenServerUri = null, string apiKey = null,string redirectUri = null)
        {
            ApiKey = apiKey;

            ClientIdentifier = clientIdentifier;
            ClientSecret = clientSecret;

            BackupClientIdentifier = backupClientIdentifier;
            BackupClientSecret = backupClientSecret;

            BackupTokenServerUri = backupTokenServerUri;

            // "profile" and "email" are always requested ahead of the caller's scopes; duplicates
            // in scopes are passed on as given, and a null scopes argument makes enumeration throw
            // later, not here.
            _scopes = Enumerable.Concat(new[] {"profile", "email"}, scopes);
            if (redirectUri != null)
            {
                RedirectUri = redirectUri;
            }
            var tokenResponse = BuildTokenResponse(accessToken, refreshToken, accessTokenIssued, accessTokenExpiry);
            // The credential is built even when no tokens were passed; an empty token then makes
            // IsAuthorizedAsync report false until Authorize succeeds.
            _userCredential = new UserCredential(CreatePrimaryAuthorizationCodeFlow(), DataStoreUserId, tokenResponse);
           
            // Timeout is read each time GetInitializer runs, so changing it later affects only
            // service requests created after the change.
            Timeout = TimeSpan.FromSeconds(100);
        }

        /// <summary>
        ///     Gets a <see cref="bool" /> representing whether or not this instance is authorized through the Google server.
        /// </summary>
        /// <returns><c>true</c> if authorized; otherwise <c>false</c>.</returns>
        public bool Authorized => RunTaskSynchronously(() => IsAuthorizedAsync());

        /// <summary>
        ///     Determines whether [is authorized asynchronous].
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> IsAuthorizedAsync(CancellationToken cancellationToken = default)
        {
            return await ExecuteWithExceptionHandlingAsync(async () =>
            {
                var userCredentialToken = _userCredential.Token;

                if (userCredentialToken == null)
                {
                    return false;
                }

                // The check uses the flow's clock, so a token with no known expiry or issue time
                // is judged by the library's own rules.
                if (!IsExpired(userCredentialToken))
                {
                    return true;
                }

                if (userCredentialToken.RefreshToken == null)
                {
                    return false;
                }

                // Reached only for an expired token that still has a refresh token; the refresh
                // outcome decides the result, and any exception is stored in LastException with
                // false returned.
                return await _userCredential.RefreshTokenAsync(cancellationToken).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     Determines whether the token is expired.
        /// </summary>
        /// <param name="token">The token used to determine expiration status.</param>
        /// <returns><c>true</c> if the access token is expired; otherwise <c>false</c>.</returns>
        private bool IsExpired(TokenResponse token)
        {
            return token.IsExpired(_userCredential.Flow.Clock);
        }

        /// <summary>
        ///     Gets the authorization URI needed for external browser authorization.
        /// </summary>
        /// <returns>The authorization URI needed for external browser authorization.</returns>
        public virtual string GetAuthorizationUri()
        {
            // Any failure building the URI is stored in LastException and null is returned.
            return ExecuteWithExceptionHandling(() => _userCredential.Flow
                .CreateAuthorizationCodeRequest(RedirectUri).Build().ToString());
        }

        /// <summary>
        ///     Synchronously returns the default profile for the Google user associated with this authorization session.
        /// </summary>
        /// <returns>A profile for the Google user associated with this authorization session.</returns>
        public Person GetDefaultGoogleProfile()
        {
            return RunTaskSynchronously(() => GetDefaultGoogleProfileAsync());
        }

        /// <summary>
        ///     Asynchronously returns the profile for the Google user associated with this authorization session.
        /// </summary>
        /// <returns>A profile for the Google user associated with this authorization session.</returns>
        public async Task<Person> GetDefaultGoogleProfileAsync(CancellationToken cancellationToken = default)
        {
            // The fetched profile replaces the cached one even when it is null, for example after
            // an unauthorized call or a swallowed exception.
            return GoogleProfile = await GetGoogleProfileAsync("me", cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Synchronously returns the profile for the Google user associated with this authorization session.
        /// </summary>
        /// <returns>A profile for the Google user associated with this authorization session.</returns>
        public Person GetGoogleProfile(string userName)
        {
            return RunTaskSynchronously(() => GetGoogleProfileAsync(userName));
        }

        /// <summary>
        ///     Asynchronously returns the profile for the Google user associated with this authorization session.
        /// </summary>
        /// <returns>A profile for the Google user associated with this authorization session.</returns>
        public async Task<Person> GetGoogleProfileAsync(string userName, CancellationToken cancellationToken = default)
        {
            return await ExecuteWithExceptionHandlingAsync(async () =>
            {
                // Authorized blocks on IsAuthorizedAsync, so this can refresh the token before the
                // profile request and stalls this async path until that completes.
                if (!Authorized)
                {
                    return null;
                }

                var plusService = new PlusService(GetInitializer());
                var getRequest = plusService.People.Get(userName);

                return await getRequest.ExecuteAsync(cancellationToken).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     Synchronously authorizes this instance.
        /// </summary>
        /// <param name="authCode">The authorization code received from Google's authorization endpoint.</param>
        /// <returns><c>true</c> if the authorization was successful, otherwise <c>false</c>.</returns>
        public bool Authorize(string authCode)
        {
            return RunTaskSynchronously(() => AuthorizeAsync(authCode));
        }

        /// <summary>
        ///     Asynchronously authorizes this instance.
        /// </summary>
        /// <param name="authCode">The authorization code received from Google's authorization endpoint.</param>
        /// <returns><c>true</c> if the authorization was successful, otherwise <c>false</c>.</returns>
        public async Task<bool> AuthorizeAsync(string authCode, CancellationToken cancellationToken = default)
        {
            return await ExecuteWithExceptionHandlingAsync(async () =>
            {
                var authorizationCodeFlow = CreatePrimaryAuthorizationCodeFlow();
                var tokenResponse = await authorizationCodeFlow.ExchangeCodeForTokenAsync(DataStoreUserId, authCode, RedirectUri,
                    cancellationToken).ConfigureAwait(false);

                if (tokenResponse == null)
                {
                    return false;
                }

                // The authorization code is used as the credential's user id here, while the
                // constructor uses DataStoreUserId; the flow built for this exchange becomes the
                // credential's flow.
                _userCredential = new UserCredential(authorizationCodeFlow, authCode, tokenResponse);
                _googleProfile = null;

                // Reading GoogleProfile runs Authorized and, when no profile is cached, a profile
                // request, so success means the token works and a profile could be fetched, not
                // just that the exchange returned tokens.
                return GoogleProfile != null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     Revokes the current authorization token for this instance, if it exists.
        /// </summary>
        /// <returns><c>true</c> if the token was successfully revoked, otherwise <c>false</c>.</returns>
        public bool RevokeToken()
        {
            return RunTaskSynchronously(() => RevokeTokenAsync());
        }

        public async Task<bool> RevokeTokenAsync()
        {
            return await ExecuteWithExceptionHandlingAsync<bool>(async () =>
                {
                    try
                    {
                        // Any exception from revocation clears the local tokens before it is
                        // rethrown, and the outer handler then records it in LastException and
                        // returns false.
                        return await _userCredential.RevokeTokenAsync(CancellationToken.None).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        ClearTokens();
                        throw;
                    }
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        ///     Clears for the tokens used by this instance.
        /// </summary>
        private void ClearTokens()
        {
            // A fresh empty TokenResponse, not null, so AccessToken and RefreshToken read null
            // instead of throwing and IsAuthorizedAsync returns false.
            _userCredential.Token = new TokenResponse();
        }

        /// <summary>
        ///     Gets the Google Profile.
        /// </summary>
        /// <value>The Google Profile.</value>
        public Person GoogleProfile
        {
            get
            {
                // Every read checks authorization, which may refresh the token or call the
                // service; an unauthorized state also drops any cached profile.
                if (!Authorized)
                {
                    _googleProfile = null;
                }
                else if (_googleProfile == null)
                {
                    // GetDefaultGoogleProfile stores its result through the private setter, which
                    // is why _googleProfile is read afterwards instead of the return value.
                    GetDefaultGoogleProfile();
                }

                return _googleProfile;
            }
            private set => _googleProfile = value;
        }

        /// <summary>
        ///     Gets the last <see cref="Exception" /> that was thrown by a Google API call.
        /// </summary>
        /// <value>The last <see cref="Exception" />.</value>
        public Exception LastException
        {
            get
            {
                lock (_lastExceptionLock)
                {
                    return _lastException;
                }
            }
            protected set
            {
                lock (_lastExceptionLock)
                {
                    _lastException = value;
                }
            }
        }

        /// <summary>
        ///     Gets the access token currently associated with this instance.
        /// </summary>
        /// <value>The access token.</value>
        public string AccessToken => _userCredential.Token.AccessToken;

        /// <summary>
        ///     The expiry timestamp for <see cref="AccessToken"/>.
        /// </summary>
        /// <value><see cref="System.DateTime"/> if the timestamp of expiry is known, otherwise <c>null</c>.</value>
        public DateTime? AccessTokenExpiry
        {
            get
            {
                var expiresIn = _userCredential.Token.ExpiresInSeconds;
                // Built from Issued plus ExpiresInSeconds; for example issued at 10:00:00 with
                // 3600 seconds gives 11:00:00. With no ExpiresInSeconds the result is null.
                return expiresIn.HasValue ? AccessTokenIssued + TimeSpan.FromSeconds(expiresIn.Value) : default;
            }
        }

        /// <summary>
        ///     The issued timestamp for <see cref="AccessToken"/>.
        /// </summary>
        /// <value><see cref="System.DateTime"/> if the timestamp of issuance is known, otherwise <c>null</c>.</value>
        public DateTime? AccessTokenIssued => _userCredential.Token.Issued;


        /// <summary>
        ///     Gets the refresh token currently associated with this instance.
        /// </summary>
        /// <value>The refresh token.</value>
        public string RefreshToken => _userCredential.Token.RefreshToken;

        /// <summary>
        ///     Gets or sets the API key.
        /// </summary>
        /// <value>The API key.</value>
        public string ApiKey { get; set; }

        /// <summary>
        ///     Gets or sets Google client identifier.
        /// </summary>
        /// <value>The Google client identifier.</value>
        public string ClientIdentifier
        {
            get => _clientSecretsPrimary.ClientId;
            set => _clientSecretsPrimary.ClientId = value;
        }

        /// <summary>
        ///     Gets or sets Google client secret.
        /// </summary>
        /// <value>The Google client secret.</value>
        public string ClientSecret
        {
            get => _clientSecretsPrimary.ClientSecret;
            set => _clientSecretsPrimary.ClientSecret = value;
        }

        /// <summary>
        ///     Gets or sets backup Google client identifier.
        /// </summary>
        /// <value>The backup Google client identifier.</value>
        public string BackupClientIdentifier
        {
            get => _clientSecretsSecondary.ClientId;
            set => _clientSecretsSecondary.ClientId = value;
        }

        /// <summary>
        ///     Gets or sets backup Google client secret.
        /// </summary>
        /// <value>The backup Google client secret.</value>
        public string BackupClientSecret
        {
            get => _clientSecretsSecondary.ClientSecret;
            set => _clientSecretsSecondary.ClientSecret = value;
        }

        /// <summary>
        ///     Gets or sets backup token server URI.
        /// </summary>
        /// <value>The backup token server URI.</value>
        public Uri BackupTokenServerUri { get; private set; }

        /// <summary>
        ///     Builds the token response instance to use with the <see cref="GoogleAuth" /> client instance.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="accessTokenIssued">The access token issued.</param>
        /// <param name="accessTokenExpiry">The access token expiry.</param>
        /// <returns>Google.Apis.Auth.OAuth2.Responses.TokenResponse.</returns>
        private static TokenResponse BuildTokenResponse(string accessToken, string refreshToken, DateTime? accessTokenIssued,
            DateTime? accessTokenExpiry)
        {
            long? accessTokenExpirySeconds = default;
            if (accessTokenExpiry != null && accessTokenIssued != null)
            {
                // Expiry is stored as whole seconds after issue: issued 10:00:00 and expiry
                // 10:59:59.7 give 3599.7, floored to 3599.
                var accessTokenExpiryDifference = accessTokenExpiry.Value - accessTokenIssued.Value;
                var accessTokenExpiryDifferenceSeconds = Math.Floor(accessTokenExpiryDifference.TotalSeconds);
                // An expiry before the issue time gives a negative difference and leaves
                // ExpiresInSeconds null instead of storing a negative lifetime.
                if (accessTokenExpiryDifferenceSeconds >= 0)
                {
                    accessTokenExpirySeconds = (long)accessTokenExpiryDifferenceSeconds;
                }
            }
            return BuildTokenResponse(accessToken, refreshToken, accessTokenIssued, accessTokenExpirySeconds);
        }

        /// <summary>
        ///     Builds the token response instance to use with the <see cref="GoogleAuth" /> client instance.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="accessTokenIssued">The access token issued.</param>
        /// <param name="accessTokenExpirySeconds">The access token expiry seconds.</param>
        /// <returns>Google.Apis.Auth.OAuth2.Responses.TokenResponse.</returns>
        private static TokenResponse BuildTokenResponse(string accessToken, string refreshToken, DateTime? accessTokenIssued,
            long? accessTokenExpirySeconds)
        {
            var tokenResponse = new TokenResponse
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken,
                ExpiresInSeconds = accessTokenExpirySeconds
            };

            // Issued is only set when supplied, so otherwise the TokenResponse keeps its own
            // default issue time.
            if (accessTokenIssued != null)
            {
                tokenResponse.Issued = accessTokenIssued.Value;
            }

            return tokenResponse;
        }

        /// <summary>
        ///     Gets a <see cref="bool" /> indicating whether or not to use a secondary
        ///     <see cref="GoogleAuthorizationCodeFlow" />.
        /// </summary>
        /// <value><c>true</c> if using a secondary authorization code flow; otherwise <c>false</c>.</value>
        private bool HasSecondaryAuthorizationCodeFlow => BackupTokenServerUri != null
                                                              && !string.IsNullOrWhiteSpace(_clientSecretsSecondary.ClientId)
                                                              && !string.IsNullOrWhiteSpace(_clientSecretsSecondary.ClientSecret);

        /// <summary>
        ///     Determines whether the left <see cref="ClientSecrets" /> instance shares the same values as the right
        ///     <see cref="ClientSecrets" /> instance.
        /// </summary>
        /// <param name="left">The left <see cref="ClientSecrets" /> instance.</param>
        /// <param name="right">The right <see cref="ClientSecrets" /> instance.</param>
        /// <returns><c>true</c> if using equal; otherwise <c>false</c>.</returns>
        private static bool Equals(ClientSecrets left, ClientSecrets right)
        {
            // Two null arguments count as equal through ReferenceEquals; one null and one non-null
            // count as unequal. Strings are compared ordinally.
            return ReferenceEquals(left, right)
                   || left != null
                   && right != null
                   && string.Equals(left.ClientId, right.ClientId)
                   && string.Equals(left.ClientSecret, right.ClientSecret);
        }

        /// <summary>
        ///     Instantiates an <see cref="IAuthorizationCodeFlow" /> instance with the primary Google client secrets.
        /// </summary>
        /// <returns><see cref="IAuthorizationCodeFlow" />.</returns>
        private IAuthorizationCodeFlow CreatePrimaryAuthorizationCodeFlow()
        {
            // The primary flow always uses these fixed authorization and token endpoints.
            var initializer = new AuthorizationCodeFlowInitializer(
                "https://accounts.google.com/o/oauth2/auth",
                "https://accounts.google.com/o/oauth2/token")
            {
                ClientSecrets = _clientSecretsPrimary,
                Scopes = _scopes
            };
            return new GoogleAuthorizationCodeFlow(initializer);
        }

        /// <summary>
        ///     Instantiates an <see cref="IAuthorizationCodeFlow" /> instance with the secondary Google client secrets.
        /// </summary>
        /// <returns><see cref="IAuthorizationCodeFlow" />.</returns>
        private IAuthorizationCodeFlow CreateSecondaryAuthorizationCodeFlow()
        {
            // Requires BackupTokenServerUri to be set, otherwise AbsoluteUri throws;
            // HasSecondaryAuthorizationCodeFlow checks this along with non-blank backup client
            // values.
            var initializer = new AuthorizationCodeFlowInitializer(
                "https://accounts.google.com/o/oauth2/auth",
                BackupTokenServerUri.AbsoluteUri)
            {
                ClientSecrets = _clientSecretsSecondary,
                Scopes = _scopes
            };
            return new GoogleAuthorizationCodeFlow(initializer);
        }

        /// <summary>
        ///     Gets or sets the timeout applied to requests used for authorization related activities.
        /// </summary>
        /// <value>The timeout.</value>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        ///     Gets the initializer to use in Google .Net API client library requests.
        /// </summary>
        /// <returns><see cref="BaseClientService.Initializer" />.</returns>
        protected virtual BaseClientService.Initializer GetInitializer()
        {
            return new BaseClientService.Initializer
            {
                ApiKey = ApiKey,
                HttpClientInitializer = new ConfigurableHttpClientInitializer(new IConfigurableHttpClientInitializer[] {_userCredential, new HttpClientTimeoutInitializer(Timeout)})
            };
        }

        /// <summary>
        ///     Provides a synchronous execution context for <see cref="Task" /> execution.
        /// </summary>
        protected static void RunTaskSynchronously(Func<Task> task)
        {
            try
            {
                // Wait and Result block the calling thread; the awaited code uses
                // ConfigureAwait(false), which keeps its continuations off the captured context.
                task.Invoke().Wait();
            }
            catch (AggregateException aggregateException)
            {
                // Only the first inner exception is rethrown, and rethrowing it this way replaces
                // its original stack trace.
                throw aggregateException.InnerException;
            }
        }

        /// <summary>
        ///     Provides a synchronous execution context for <see cref="Task" /> execution against a task.
        /// </summary>
        /// <typeparam name="T">The return type of the task, used to define this instance's return type.</typeparam>
        /// <param name="task">The task to execute.</param>
        /// <returns>The return value of the task execution.</returns>
        protected static T RunTaskSynchronously<T>(Func<Task<T>> task)
        {
            try
            {
                // Same unwrapping as the void overload: the first inner exception of the
                // AggregateException is thrown in place of the wrapper.
                return task.Invoke().Result;
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerException;
            }
        }

        /// <summary>
        ///     Executes the delegate within a try-catch block.
        /// </summary>
        /// <param name="func">Function to execute.</param>
        protected void ExecuteWithExceptionHandling(Action func)
        {
            try
            {
                func();
            }
            catch (Exception exception)
            {
                LastException = exception;
            }
        }

        /// <summary>
        ///     Executes the delegate within a try-catch block.
        /// </summary>
        /// <param name="func">The delegate to execute.</param>
        /// <returns>The value returned by the delegate execution, or <c>null</c> if an exception occurred.</returns>
        protected T ExecuteWithExceptionHandling<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception exception)
            {
                LastException = exception;
                // On failure the return is default(T): null for reference types, false for bool,
                // so a false result can also mean an exception occurred.
                return default;
            }
        }

        /// <summary>
        ///     Executes the delegate within a try-catch block.
        /// </summary>
        /// <param name="func">The delegate to execute.</param>
        protected async Task ExecuteWithExceptionHandlingAsync(Func<Task> func)
        {
            try
            {
                await func().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                LastException = exception;
            }
        }

        /// <summary>
        ///     Executes the delegate within a try-catch block.
        /// </summary>
        /// <param name="func">The delegate to execute.</param>
        /// <returns>The value returned by the delegate execution, or <c>null</c> if an exception occurred.</returns>
        protected async Task<T> ExecuteWithExceptionHandlingAsync<T>(Func<Task<T>> func)
        {
            try
            {
                return await func().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                LastException = exception;
                // Every exception, including cancellation, is swallowed here and only recorded in
                // LastException; callers never see it thrown.
                return default;
            }
        }

        /// <summary>
        ///     Gets all items enumerable from list request.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request">The request.</param>
        /// <returns>IEnumerable&lt;T&gt;.</returns>
        protected IEnumerable<T> GetAllItemsEnumerableFromPagedListRequest<T>(dynamic request) where T : class
        {
            // Requests run lazily as the caller enumerates; nothing is fetched until the first
            // MoveNext, and enumerating twice reuses a request whose PageToken is already null.
            do
            {
                // A failed page request is swallowed and returns null, which ends the enumeration
                // quietly with the items yielded so far.
                var requestResults = ExecuteWithExceptionHandling(() => request.Execute());
                if (requestResults != null)
                {
                    // The next page token is written back onto the same request object, so the
                    // following Execute fetches the next page; a blank token ends the loop.
                    request.PageToken = requestResults.NextPageToken;
                    // Each item is cast to T, so an item of another type throws
                    // InvalidCastException while enumerating.
                    foreach (T result in requestResults.Items)
                    {
                        yield return result;
                    }
                }
                else
                {
                    request.PageToken = null;
                    break;
                }
            } while (!string.IsNullOrWhiteSpace(request.PageToken));
        }

        /// <summary>
        ///     Gets all items enumerable from list request.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request">The request.</param>
        /// <returns>IEnumerable&lt;T&gt;.</returns>
        protected static async Task<IEnumerable<T>> GetAllItemsEnumerableFromListRequestAsync<T>(IClientServiceRequest<dynamic> request)
            where T : class
        {
            // The dynamic alias is used because IClientServiceRequest has no PageToken member; a
            // request type without one fails at run time.
            dynamic requestRuntimeType = request;
            var result = Enumerable.Empty<T>();
            do
            {
                // Unlike the paged enumerator, exceptions here are not caught and reach the
                // caller.
                var requestResults = await request.ExecuteAsync().ConfigureAwait(false);
                if (requestResults != null)
                {
                    requestRuntimeType.PageToken = requestResults.NextPageToken;
                    // Concat builds a deferred chain over each page's items, so the pages stay
                    // referenced until the result is enumerated.
                    result = Enumerable.Concat(result, requestResults.Items);
                }
                else
                {
                    // A null page sets the token to null so the loop ends after this round.
                    requestRuntimeType.PageToken = null;
                }
            } while (!string.IsNullOrWhiteSpace(requestRuntimeType.PageToken));

            return result;
        }

        /// <summary>
        /// The served flow initializer takes the authorization and token endpoints only together with the revoke
        /// endpoint, in a protected constructor; the revoke endpoint stays Google's own.
        /// </summary>
        private class AuthorizationCodeFlowInitializer : GoogleAuthorizationCodeFlow.Initializer
        {
            public AuthorizationCodeFlowInitializer(string authorizationServerUrl, string tokenServerUrl)
                : base(authorizationServerUrl, tokenServerUrl, GoogleAuthConsts.RevokeTokenUrl)
            {
            }
        }

        /// <summary>
        /// Sets a fixed timeout on each HTTP client the service creates.
        /// </summary>
        protected class HttpClientTimeoutInitializer : IConfigurableHttpClientInitializer
        {
            private readonly TimeSpan _timeout;

            public HttpClientTimeoutInitializer(TimeSpan timeout)
            {
                _timeout = timeout;
            }

            public void Initialize(ConfigurableHttpClient httpClient)
            {
                httpClient.Timeout = _timeout;
            }
        }

        /// <summary>
        /// Applies several initializers to one HTTP client in the order they are enumerated, so
        /// later ones can overwrite settings made by earlier ones.
        /// </summary>
        protected class ConfigurableHttpClientInitializer : IConfigurableHttpClientInitializer
        {
            private readonly IEnumerable<IConfigurableHttpClientInitializer> _initializers;

            public ConfigurableHttpClientInitializer(IEnumerable<IConfigurableHttpClientInitializer> initializers)
            {
                _initializers = initializers;
            }

            public void Initialize(ConfigurableHttpClient httpClient)
            {
                foreach (var initializer in _initializers)
                {
                    initializer.Initialize(httpClient);
                }
            }
        }
    }
}
