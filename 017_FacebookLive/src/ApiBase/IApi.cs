/*
 * Wraps HTTP calls to a REST endpoint and turns each response body into a typed IResponse object.
 * Each public-facing Send* shortcut funnels into one private SendHttpUploadRequest, except
 * multipart posts, which go through SendMultipartPostRequest. Both paths add the optional debug
 * flag from DebugMode, log the request with secrets masked, and turn WebExceptions into
 * ApiException unless TryHandleWebException supplies a body instead. Both then hand the body to
 * TryParseResponse, which calls the subclass's Deserialize. The debug flag is read from
 * configuration once and cached in a static field shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using FacebookLive.ApiBase;
using BriviRa.Quamelix.AddinFramework.Classes;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.CommonUtils;
using Utility = FacebookLive.ApiBase.Utility;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;
using System.IO;

namespace FacebookLive.ApiBase
{
	/// <summary>
	/// Subclasses supply Deserialize and a display name and base URL, then call the protected Send*
	/// methods with URLs relative to that base.
	/// </summary>
	public abstract class IApi
	{
		/// <summary>
		/// Minimum request timeout in milliseconds; the constructor raises it to the framework-wide
		/// timeout when that is larger.
		/// </summary>
		private const int _Timeout = 20000;
		/// <summary>
		/// Cache behind DebugMode; null means configuration has not been read yet.
		/// </summary>
		private static string debugMode = null;

		/// <summary>
		/// Should return null or throw when the string does not fit T; TryParseResponse turns
		/// either outcome into an ApiException.
		/// </summary>
		protected abstract T Deserialize<T>(string s)
			where T : IResponse;

		protected IApi(string displayName, string baseUrl)
		{
			this.DisplayName = displayName;
			this.BaseUrl = baseUrl;
			// Takes the larger of the two values: with a framework timeout of 30000 the client
			// waits 30000 ms, with 5000 it still waits 20000 ms.
			this.Timeout = _Timeout >= Utils.RequestTimeout ? _Timeout : Utils.RequestTimeout;
		}

		/// <summary>
		/// Private so derived classes must go through the protected constructor that sets
		/// DisplayName, BaseUrl and Timeout.
		/// </summary>
		private IApi()
		{
		}

		public virtual bool ShowDebugMessages
		{
			get
			{
				return StaticClass.DevDebug;
			}
		}
		public virtual int Timeout
		{
			get;
			set;
		}

		protected string DisplayName
		{
			get;
			private set;
		}
		protected string BaseUrl
		{
			get;
			private set;
		}

		#region for debug
		/// <summary>
		/// Builds the log line for a parsed response from its success flag, the generic type name
		/// and the response's own ToString.
		/// </summary>
		protected virtual string PrintResponse<T>(T response)
			where T : IResponse
		{
			return (response.IsSuccessful ? "Request succeeded. Response Type: " : "Request failed. Response Type: ") + typeof(T).ToString()
					+ "; " + response.ToString();
		}
		/// <summary>
		/// Messages are prefixed with DisplayName so output from several API instances can be told
		/// apart, and nothing is written unless ShowDebugMessages is true.
		/// </summary>
		protected virtual void WriteToDebug(string message)
		{
			if (this.ShowDebugMessages)
			{
				Utility.WriteToDebugView(string.Format("{0} :: {1}", this.DisplayName, message), "devdebug");
			}
		}
		/// <summary>
		/// Masks access_token and client_secret values in both query form and JSON form, e.g.
		/// "a=1&amp;access_token=abc&amp;b=2" becomes "a=1&amp;access_token=***&amp;b=2" and
		/// "\"client_secret\":\"xyz\"" becomes "\"client_secret\":\"***\"".
		/// </summary>
		private static string RedactSecrets(string text)
		{
			if (String.IsNullOrEmpty(text)) { return text; }
			text = Regex.Replace(text, "((?:access_token|client_secret)=)[^&\\s]*", "$1***", RegexOptions.IgnoreCase);
			return Regex.Replace(text, "(\"(?:access_token|client_secret)\"\\s*:\\s*\")[^\"]*", "$1***", RegexOptions.IgnoreCase);
		}
		#endregion

		#region HTTP

		#region pre-flight
		/// <summary>
		/// BaseAddress lets every relative request path passed to the Send* methods resolve against
		/// BaseUrl, and the client is built with this instance's Timeout.
		/// </summary>
		protected virtual WebClient GetPresetWebClient()
		{
			WebClient client = new TimedWebClient(this.Timeout)
			{
				BaseAddress = this.BaseUrl
			};

			return client;
		}

		/// <summary>
		/// Try creating a custom WebException response that doesn't look enormous.
		/// If the WebException subclass wasn't handled and error check returned null.
		/// </summary>
		protected virtual bool TryHandleWebException(WebException e, out string response)
		{
			// The default declines every WebException, so callers wrap it in ApiException; an
			// override that returns true must set response to a body that TryParseResponse can
			// parse.
			response = null;
			return false;
		}

		/// <summary>
		/// Two overloads exist because the multipart path carries object values while the other
		/// paths carry strings; both mask secrets before logging.
		/// </summary>
		protected virtual void WriteHttpRequestToDebug(string request, IDictionary<string, string> queries, HttpRequestType requestType)
		{
			string queryString = "";
			if (queries != null && queries.Count > 0)
			{
				queryString = "; Query string: " + Utility.ToQueryString(queries);
			}

			WriteToDebug(RedactSecrets(string.Format("Sending {0} request. Relative URL: {1}{2}", requestType.Value, request, queryString)));
		}
		protected virtual void WriteHttpRequestToDebug(string request, IDictionary<string, object> queries, HttpRequestType requestType)
		{
			string queryString = "";
			if (queries != null && queries.Count > 0)
			{
				queryString = "; Query string: " + Utility.ToQueryString(queries);
			}

			WriteToDebug(RedactSecrets(string.Format("Sending {0} request. Relative URL: {1}{2}", requestType.Value, request, queryString)));
		}

		#region encoding
		/// <summary>
		/// Utility Method. Escapes the string.
		/// </summary>
		/// <param name="input">The string to be encoded.</param>
		/// <returns>The encoded string.</returns>
		protected virtual string UrlEncode(string input)
		{
			return Utility.EscapeUriDataStringRfc3986(input);
		}
		#endregion
		#endregion

		#region shortcut methods
		/// <summary>
		/// The GET, POST, PUT and DELETE shortcuts only fill in defaults (no headers, a
		/// self-created client) and delegate to the main SendHttpUploadRequest.
		/// </summary>
		protected T SendGetRequest<T>(string request)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, null, null, HttpRequestType.GET, null);
		}
		protected T SendGetRequest<T>(string request, IDictionary<string, string> queries)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, null, HttpRequestType.GET, null);
		}
		protected T SendGetRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.GET, null);
		}
		protected T SendGetRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers, WebClient client)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.GET, client);
		}

		protected T SendPostRequest<T>(string request, IDictionary<string, string> queries)
			where T : IResponse
		{
			return this.SendPostRequest<T>(request, queries, null);
		}
		protected T SendPostRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.POST, null);
		}
		protected T SendPostRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers, WebClient client)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, headers, HttpRequestType.POST, client);
		}
		protected T SendPostRequest<T>(string request, string data)
			where T : IResponse
		{
			return this.SendPostRequest<T>(request, data, null);
		}
		protected T SendPostRequest<T>(string request, string data, WebClient client)
			where T : IResponse
		{
			// The raw body travels under the "data" key, which the POST_STRING branch of the main
			// method reads back out.
			return this.SendHttpUploadRequest<T>(request, new Dictionary<string, string>()
			{
				{ "data", data },
			}, null, HttpRequestType.POST_STRING, client);
		}

		protected T SendPutRequest<T>(string request, IDictionary<string, string> queries)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, HttpRequestType.PUT);
		}

		protected T SendDeleteRequest<T>(string request)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, null, HttpRequestType.DELETE);
		}

		private T SendHttpUploadRequest<T>(string request, IDictionary<string, string> queries, HttpRequestType requestType)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, null, requestType, null);
		}
		private T SendHttpUploadRequest<T>(string request, IDictionary<string, string> queries, IDictionary<string, string> headers, HttpRequestType requestType)
			where T : IResponse
		{
			return this.SendHttpUploadRequest<T>(request, queries, headers, requestType, null);
		}
		#endregion

		#region main method
		/// <summary>
		/// Central request path: it picks or creates a client, adds the debug flag, sends according
		/// to requestType, converts failures and parses the body into T.
		/// </summary>
		private T SendHttpUploadRequest<T>(string request,
			IDictionary<string, string> queries, IDictionary<string, string> headers,
			HttpRequestType requestType,
			WebClient client)
			where T : IResponse
		{
			string responseString = null;
			bool useSelfCreatedClient = false;
			// A client created here is owned and disposed by this method; a client passed in by
			// the caller is left open for the caller to reuse.
			if (client == null)
			{
				client = GetPresetWebClient();
				useSelfCreatedClient = true;
			}

			T response;
			try
			{
				// For a GET with queries, the debug flag goes into QueryString further down
				// instead, so it is not added twice.
				bool debugInQueryString = requestType.Equals(HttpRequestType.GET) && queries != null;
				if (!String.IsNullOrEmpty(DebugMode) && !debugInQueryString)
				{
					//https://developers.facebook.com/docs/apps/debugging#quickstart
					request += (request.Contains("?") ? "&" : "?") + "debug=" + DebugMode;
				}

				WriteHttpRequestToDebug(request, queries, requestType);
				try
				{
					// Headers are only applied to a client with no headers yet, so a
					// caller-supplied client keeps any headers it already carries.
					if (headers != null && client.Headers.Count == 0)
					{
						foreach (var h in headers)
						{
							client.Headers.Add(h.Key, h.Value);
						}
					}

					if (requestType.Equals(HttpRequestType.GET))
					{
						if (queries != null)
						{
							// The query collection replaces whatever QueryString the client held;
							// the debug flag is appended after the replacement so it survives.
							client.QueryString = queries.ToNameValueCollection();
							if (!String.IsNullOrEmpty(DebugMode))
							{
								client.QueryString.Add("debug", DebugMode);
							}
						}
						responseString = client.DownloadString(request);
					}
					else if (requestType.Equals(HttpRequestType.DELETE))
					{
						//WARNING!: UploadValues doesn't support DELETE, apparently
						responseString = client.UploadString(request, requestType.Value, string.Empty);
					}
					else if (requestType.Equals(HttpRequestType.POST_STRING))
					{
						// POST_STRING needs the body under queries["data"], as built by
						// SendPostRequest(request, data).
						if (queries == null)
						{
							throw new ArgumentNullException("queries");
						}
						responseString = client.UploadString(request, queries["data"]);
					}
					else
					{
						// POST, PUT and any other verb are sent as form-encoded values using the
						// verb name in requestType.Value, and the reply bytes are decoded as
						// UTF-8.
						NameValueCollection postData = queries.ToNameValueCollection();
						byte[] responseBytes = client.UploadValues(request, requestType.Value, postData);
						responseString = Encoding.UTF8.GetString(responseBytes);
					}
				}
				catch (WebException e)
				{
					// If a subclass handles the exception, its substitute body continues to
					// TryParseResponse like a normal reply.
					if (!this.TryHandleWebException(e, out responseString))
					{
						throw new ApiException(null, new WebExceptionEx(e, request));
					}
				}

				// Runs inside the try so that a self-created client is disposed even when parsing
				// throws.
				response = this.TryParseResponse<T>(responseString);
			}
			finally
			{
				if (useSelfCreatedClient && client != null)
				{
					//Dispose whatever stream this WebClient may have created
					client.Dispose();
				}
			}

			return response;
		}

		/// <summary>
		/// Sends updateParams as multipart form data to an absolute url rather than through a
		/// WebClient, so BaseUrl, Timeout and headers from this class are not applied.
		/// </summary>
		protected T SendMultipartPostRequest<T>(string url, Dictionary<string, object> updateParams)
			where T : IResponse
		{
			HttpWebResponse webResponse = null;
			StreamReader responseReader = null;
			string responseString = null;

			// The caller's dictionary is modified here; it must not already hold a "debug" key,
			// because Dictionary.Add throws on duplicates.
			if (!String.IsNullOrEmpty(DebugMode))
			{
				//https://developers.facebook.com/docs/apps/debugging#quickstart
				updateParams.Add("debug", DebugMode);
			}

			WriteHttpRequestToDebug(url, updateParams, HttpRequestType.POST_STRING);
			try
			{
				webResponse = BriviRa.Quamelix.AddinFramework.Classes.MultipartFormPost.MultipartFormDataPost(url, null, updateParams);
				using (Stream stream = webResponse.GetResponseStream())
				{
					responseString = (responseReader = new StreamReader(stream)).ReadToEnd();
				}
			}
			catch (WebException e)
			{
				if (!this.TryHandleWebException(e, out responseString))
				{
					throw new ApiException(null, new WebExceptionEx(e, url));
				}
			}
			finally
			{
				if (responseReader != null)
				{
					responseReader.Close();
				}
				if (webResponse != null)
				{
					webResponse.Close();
				}
			}
			// An empty or null body is not parsed and yields default(T), which is null for
			// reference response types.
			if (!String.IsNullOrEmpty(responseString))
			{
				return this.TryParseResponse<T>(responseString);
			}
			return default(T);
		}
		#endregion

		#region static helper methods
		/// <summary>
		/// Gets the debug mode URL query variable, can be "all" or "reset(debugging)"
		/// </summary>
		///<source>https://developers.facebook.com/docs/apps/debugging#quickstart</source>
		internal static string DebugMode
		{
			get
			{
				// Configuration is read only while the cache is null; any non-null result is kept
				// for the life of the process.
				if (debugMode == null)
				{
					debugMode = StaticClass.CheckConfig<string>("FBDEBUGMODE", "fbdebugmode", "");
				}
				return debugMode;
			}
		}
		#endregion
		#endregion
		#region json serialization
		/// <summary>
		/// Logs the masked raw body, deserializes it and logs the result; any failure becomes an
		/// ApiException whose inner WebException has status ReceiveFailure.
		/// </summary>
		protected T TryParseResponse<T>(string responseString)
			where T : IResponse
		{
			WriteToDebug(string.Format("Parsing response string: {0}", RedactSecrets(responseString)));

			T response;
			try
			{
				response = Deserialize<T>(responseString);
				// This throw sits inside the try, so a null result is reported through the same
				// ApiException as a deserializer exception.
				if (response == null)
				{
					throw new ArgumentException("Response string does not match type argument", "responseType");
				}
			}
			catch (Exception e)
			{
				throw new ApiException(null, new WebException("The remote server returned an unexpected response. J", e, WebExceptionStatus.ReceiveFailure, null));
			}
			WriteToDebug(string.Format("Deserialized response: {0}", PrintResponse(response)));
			return response;
		}
		#endregion
	}
}
