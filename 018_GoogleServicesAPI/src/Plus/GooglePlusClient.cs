/*
 * Adds Google+ features to the shared GoogleAuth client. The constructor fixes the scope to
 * plus.login. The authorization URI gets an extra activity parameter. The profile methods and the
 * UserProfile property simply pass through to the base class. AddMomentAsync builds an ItemScope
 * target, wraps it in an AddActivity moment and inserts it for the signed-in user, with the whole
 * call run through ExecuteWithExceptionHandlingAsync. AddMoment is a blocking wrapper around it.
 */
namespace GoogleServicesAPI.Plus
{
    using System;
    using System.Threading.Tasks;
    using Google.Apis.Plus.v1.Data;

    public class GooglePlusClient : GoogleAuth
    {
        #region Constructors and Destructors

        /// <summary>
        /// Callers cannot choose the scope, which is always plus.login. Every other credential and
        /// backup setting is passed to the base constructor unchanged.
        /// </summary>
        public GooglePlusClient(string clientIdentifier, string clientSecret, string accessToken = null, string refreshToken = null, DateTime? accessTokenIssued = null, DateTime? accessTokenExpiry = null,
            string backupClientIdentifier = null, string backupClientSecret = null, Uri backupTokenServerUri = null, string apiKey = null) : base(clientIdentifier, clientSecret, new[] { "https://www.googleapis.com/auth/plus.login" }, accessToken,
            refreshToken, accessTokenIssued, accessTokenExpiry, backupClientIdentifier, backupClientSecret, backupTokenServerUri, apiKey)
        {
        }

        #endregion

        #region Public Methods and Operators

        public override string GetAuthorizationUri()
        {
            string authorization = base.GetAuthorizationUri();

            // When the base returns null or an empty string, this returns null rather than a URI
            // made of only the appended parameter.
            if (string.IsNullOrEmpty(authorization))
            {
                return null;
            }

            // The appended activity type is the same schema URL that AddMomentAsync writes into
            // Moment.Type.
            return authorization + "&request_visible_actions=http://schemas.google.com/AddActivity";
        }

        public Person GetDefaultProfile()
        {
            return GetDefaultGoogleProfile();
        }

        public async Task<Person> GetDefaultProfileAsync()
        {
            return await GetDefaultGoogleProfileAsync();
        }

        public Person GetUserProfile(string userName)
        {
            return GetGoogleProfile(userName);
        }

        public async Task<Person> GetUserProfileAsync(string userName)
        {
            return await GetGoogleProfileAsync(userName);
        }

        public bool AddMoment(string id, string name, string description, string imageUri, string type)
        {
            // Blocks on AddMomentAsync through RunTaskSynchronously, so both versions share one
            // code path.
            return RunTaskSynchronously(() => AddMomentAsync(id, name, description, imageUri, type));
        }

        public async Task<bool> AddMomentAsync(string id, string name, string description, string imageUri,
            string type)
        {
            return await ExecuteWithExceptionHandlingAsync(async () =>
            {
                // An unauthorized client returns false before any service object or request is
                // created.
                if (!Authorized)
                {
                    return false;
                }

                // A new PlusService is built on every call from the base initializer, so no
                // service instance is kept between calls.
                Google.Apis.Plus.v1.PlusService service = new Google.Apis.Plus.v1.PlusService(GetInitializer());

                ItemScope itemScope = new ItemScope
                                      {
                                          Id = id,
                                          Name = name,
                                          Description = description
                                      };

                // Image and Type are set only for non-blank input, so whitespace-only values leave
                // those properties unset instead of sending them.
                if (!string.IsNullOrWhiteSpace(imageUri))
                {
                    itemScope.Image = imageUri;
                }

                if (!string.IsNullOrWhiteSpace(type))
                {
                    itemScope.Type = type;
                }

                var body = new Moment
                {
                    Target = itemScope,
                    Type = "http://schemas.google.com/AddActivity"
                };

                // Inserts into the vault collection for "me". It returns true only when the
                // response is non-null, and ConfigureAwait(false) avoids resuming on the caller's
                // synchronization context.
                return await service.Moments.Insert(body, "me", Google.Apis.Plus.v1.MomentsResource.InsertRequest.CollectionEnum.Vault).ExecuteAsync().ConfigureAwait(false) != null;
            }).ConfigureAwait(false);
        }

        #endregion

        #region Public Properties

        public Person UserProfile => GoogleProfile;

        #endregion
    }
}
