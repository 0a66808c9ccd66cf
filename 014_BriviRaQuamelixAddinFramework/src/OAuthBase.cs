namespace BriviRa.Quamelix.AddinFramework
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web;
	using BriviRa.Quamelix.AddinFramework.Classes;
	using Newtonsoft.Json;

	/// <summary>
	/// Raised when a request meets a certificate error; returns true to accept it.
	/// usesFailoverAuth tells that the caller has another way (the service API proxy) to sign in.
	/// </summary>
	public delegate bool VerifyCertErrorHandler(string url, HttpWebRequest request, out bool usesFailoverAuth);

	/// <summary>
	/// Raised to show a certificate error to the user.
	/// </summary>
	public delegate void ShowCertErrorHandler(string message, string title, string icon);

	/// <summary>
	/// Base of OAuth: the product backend's addresses, its social token lookup, the service API
	/// proxy (which signs a service's token request for the plug-in) and plain web requests.
	/// </summary>
	public class OAuthBase
	{
		/// <summary>
		/// HTTP methods of <see cref="WebRequest(Method, string, string)"/>.
		/// </summary>
		public enum Method { GET, POST, PUT, DELETE }

		/// <summary>
		/// Certificate error handlers that the plug-ins register; asked in turn until one accepts.
		/// </summary>
		public static event VerifyCertErrorHandler VerifyCertErrorHandler2;

		public static event ShowCertErrorHandler ShowCertErrorHandler2;

		/// <summary>
		/// The product backend's API address (ends with '/').
		/// </summary>
		public static string XSBaseURL
		{
			get { return WithSlash(StaticClass.CheckConfig<string>("XSBASEURL", "xsbaseurl", "https://api.quamelix.example/")); }
		}

		/// <summary>
		/// The product's web site address (ends with '/').
		/// </summary>
		public static string XSBaseWebURL
		{
			get { return WithSlash(StaticClass.CheckConfig<string>("XSBASEWEBURL", "xsbaseweburl", "https://www.quamelix.example/")); }
		}

		private static string WithSlash(string url)
		{
			return string.IsNullOrEmpty(url) || url.EndsWith("/") ? url : url + "/";
		}

		/// <summary>
		/// The service API proxy's address (no trailing '/').
		/// </summary>
		public static string GetServiceAPIAuthUri()
		{
			return string.Format("{0}api/serviceapi/auth", XSBaseURL);
		}

		/// <summary>
		/// The service API proxy's address for one service (e.g. the token server that a service's
		/// own OAuth client falls back to).
		/// </summary>
		public static string GetServiceAPIAuthUri2(string service)
		{
			return string.Format("{0}/?service={1}", GetServiceAPIAuthUri(), HttpUtility.UrlEncode(service));
		}

		/// <summary>
		/// The proxy request's parameters as JSON: the target url, its method, headers and form
		/// fields. The proxy adds the service's secrets and forwards the request.
		/// </summary>
		public static string CreateJSONServiceAPIProxyParams(string url, Dictionary<string, string> headers, string method, Dictionary<string, string> parameters)
		{
			return Utils.ToJson(new Dictionary<string, object>
			{
				{ "url", url },
				{ "method", method },
				{ "headers", headers ?? new Dictionary<string, string>() },
				{ "params", parameters ?? new Dictionary<string, string>() },
			});
		}

		/// <summary>
		/// The hash that the proxy checks: SHA-256 (hex) of the service name and the exact
		/// parameters sent, so the parameters must not change after it is made.
		/// </summary>
		public static string GenerateServiceAPIHash(string service, string json)
		{
			using (var sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Format("{0}|{1}", service, json ?? "")));
				return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
			}
		}

		/// <summary>
		/// The proxy address for a service and its parameters.
		/// </summary>
		public static string GenerateServiceAPIUri(string service, string json)
		{
			return string.Format("{0}/?service={1}&hash={2}", GetServiceAPIAuthUri(), HttpUtility.UrlEncode(service), GenerateServiceAPIHash(service, json));
		}

		/// <summary>
		/// The backend's record of a social account signed in through the product: the account of
		/// the given type (and id, if given) with its token. With scopeValidation the token must
		/// have been granted the scopes (comma separated). Null if the backend has none.
		/// </summary>
		public static OAuthSocial2 GetTokenDetails(string appToken, string type, string accountType, string socialAccountId, bool scopeValidation, string scopes)
		{
			var headers = new Dictionary<string, string>();
			headers.Add("Authorization", string.Format("token {0}", appToken));
			var query = new StringBuilder();
			query.AppendFormat("type={0}", HttpUtility.UrlEncode(type));
			if (!string.IsNullOrEmpty(accountType)) query.AppendFormat("&account_type={0}", HttpUtility.UrlEncode(accountType));
			if (!string.IsNullOrEmpty(socialAccountId)) query.AppendFormat("&social_account_id={0}", HttpUtility.UrlEncode(socialAccountId));
			if (scopeValidation) query.AppendFormat("&scopes={0}", HttpUtility.UrlEncode(scopes ?? ""));
			string response = Utils.GenerateHttpWebRequestResponse(string.Format("{0}api/auth/social/token?{1}", XSBaseWebURL, query), "", "GET", null, null, headers);
			if (string.IsNullOrEmpty(response)) return null;
			try
			{
				var result = Utils.FromJson<OAuthSocial2>(response);
				if (result == null || result.statusCode != 200 || result.data == null) return null;
				result.data.GenerateDetailsObj();
				return result;
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("GetTokenDetails {0} failed: {1}", type, ex.Message));
				return null;
			}
		}

		/// <summary>
		/// Timeout in milliseconds that a service's requests take (set by the plug-ins' auth classes).
		/// </summary>
		public int RequestTimeout { get; set; }

		/// <summary>
		/// Plain request returning the response body; null on failure.
		/// </summary>
		public string WebRequest(Method method, string url, string postData)
		{
			Exception ex = null;
			string result = Utils.GenerateHttpWebRequestResponse(url, postData, method.ToString(), ref ex);
			return ex == null ? result : null;
		}

		/// <summary>
		/// Offers a certificate failure to the registered handlers; when none accepts it and no
		/// caller has a failover, the error is shown. Returns whether one accepted.
		/// </summary>
		internal static bool OnCertError(string url, HttpWebRequest request, WebException ex)
		{
			bool accepted = false, failover = false;
			var verify = VerifyCertErrorHandler2;
			if (verify != null)
			{
				foreach (VerifyCertErrorHandler handler in verify.GetInvocationList())
				{
					bool usesFailover;
					if (handler(url, request, out usesFailover)) accepted = true;
					failover |= usesFailover;
				}
			}
			if (!accepted && !failover)
			{
				var show = ShowCertErrorHandler2;
				if (show != null) show(ex.Message, "Certificate error", "error");
			}
			return accepted;
		}
	}
}
