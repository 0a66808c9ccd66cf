// Part of the web stand-in (stubs/WebStandIn): plain stand-in for the services' sign-in pages (the
// authorize page grants at once and redirects with a code), the codes it issued, and the product's
// sign-in callback page that relays code and state to the plug-in's localhost listener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WebStandIn
{
    public sealed class AuthCode
    {
        public string Service { get; internal set; }
        public string Code { get; internal set; }
        public string ClientId { get; internal set; }
        public string RedirectUri { get; internal set; }
        public string Scope { get; internal set; }
        public string Subject { get; internal set; }
        public string CodeChallenge { get; internal set; }
        public string CodeChallengeMethod { get; internal set; }
        public DateTime Expires { get; internal set; }
    }

    public sealed class SignIn
    {
        private readonly Dictionary<string, AuthCode> codes = new Dictionary<string, AuthCode>();
        private readonly object sync = new object();

        /// <summary>
        /// The authorize page: the user grants at once, so it redirects to redirect_uri with a new code
        /// for subject (the service's signed-in account) and the state. A request without client_id or
        /// redirect_uri answers 400; a response_type other than code redirects with the error.
        /// </summary>
        public Response Authorize(Request request, string service, string subject)
        {
            string clientId = request.Param("client_id");
            string redirectUri = request.Param("redirect_uri");
            string state = request.Param("state");
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(redirectUri))
                return Response.Error(400, "invalid_request", "client_id and redirect_uri are required");
            if (!Uri.IsWellFormedUriString(redirectUri, UriKind.Absolute))
                return Response.Error(400, "invalid_request", "redirect_uri is not an absolute URL");
            string responseType = request.Param("response_type");
            if (!string.IsNullOrEmpty(responseType) && responseType != "code")
                return Response.Redirect(AddQuery(redirectUri, "error", "unsupported_response_type", "state", state));

            var code = new AuthCode
            {
                Service = service,
                Code = Tokens.NewToken("code"),
                ClientId = clientId,
                RedirectUri = redirectUri,
                Scope = request.Param("scope"),
                Subject = subject,
                CodeChallenge = request.Param("code_challenge"),
                CodeChallengeMethod = request.Param("code_challenge_method") ?? "plain",
                Expires = DateTime.UtcNow.AddMinutes(10),
            };
            lock (sync)
                codes[code.Code] = code;
            return Response.Redirect(AddQuery(redirectUri, "code", code.Code, "state", state));
        }

        /// <summary>
        /// Takes a code issued for service (once: a code is gone after the first try). clientId,
        /// redirectUri and codeVerifier are checked against what the authorize request gave when they
        /// are given; a code issued with a PKCE challenge needs its verifier. Null when anything fails.
        /// </summary>
        public AuthCode Redeem(string service, string code, string clientId, string redirectUri, string codeVerifier)
        {
            if (string.IsNullOrEmpty(code))
                return null;
            AuthCode found;
            lock (sync)
            {
                if (!codes.TryGetValue(code, out found))
                    return null;
                codes.Remove(code);
            }
            if (found.Service != service || found.Expires < DateTime.UtcNow)
                return null;
            if (clientId != null && clientId != found.ClientId)
                return null;
            if (redirectUri != null && !string.Equals(HttpUtility.UrlDecode(redirectUri), HttpUtility.UrlDecode(found.RedirectUri), StringComparison.Ordinal))
                return null;
            if (!string.IsNullOrEmpty(found.CodeChallenge))
            {
                if (string.IsNullOrEmpty(codeVerifier))
                    return null;
                string expected = found.CodeChallengeMethod == "S256" ? S256(codeVerifier) : codeVerifier;
                if (expected != found.CodeChallenge)
                    return null;
            }
            return found;
        }

        /// <summary>The PKCE S256 challenge of a verifier (base64url of its SHA-256).</summary>
        public static string S256(string verifier)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string AddQuery(string url, params string[] namesAndValues)
        {
            var sb = new StringBuilder(url);
            char sep = url.Contains("?") ? '&' : '?';
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                if (namesAndValues[i + 1] == null)
                    continue;
                sb.Append(sep).Append(namesAndValues[i]).Append('=').Append(Uri.EscapeDataString(namesAndValues[i + 1]));
                sep = '&';
            }
            return sb.ToString();
        }

        /// <summary>
        /// The product's sign-in callback page: state is the base64 of {"cbport":N} that the plug-in
        /// added; code, state and error are posted as a JSON object to http://127.0.0.1:N/, the
        /// plug-in's listener. A state without a port answers 400, a listener that can't be reached 502.
        /// </summary>
        public Response Relay(Request request)
        {
            string state = request.Param("state");
            int port = CallbackPort(state);
            if (port <= 0)
                return Response.Html(400, "<html><body><p>Sign-in failed: the request carries no callback port.</p></body></html>");

            var result = new JObject();
            foreach (string name in new[] { "code", "state", "error", "error_description" })
            {
                string value = request.Param(name);
                if (value != null)
                    result[name] = value;
            }
            try
            {
                var post = (HttpWebRequest)WebRequest.Create(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port));
                post.Proxy = null;
                post.Method = "POST";
                post.ContentType = "application/json";
                post.Timeout = 10000;
                byte[] body = Encoding.UTF8.GetBytes(result.ToString(Newtonsoft.Json.Formatting.None));
                post.ContentLength = body.Length;
                using (Stream s = post.GetRequestStream())
                    s.Write(body, 0, body.Length);
                using (var answer = (HttpWebResponse)post.GetResponse())
                using (var reader = new StreamReader(answer.GetResponseStream()))
                    reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                return Response.Html(502, "<html><body><p>Sign-in result could not be handed to the application: " + HttpUtility.HtmlEncode(ex.Message) + "</p></body></html>");
            }
            return Response.Html(200, result["code"] != null
                ? "<html><body><p>Signed in. You can close this window and return to the application.</p></body></html>"
                : "<html><body><p>Sign-in was not completed. You can close this window.</p></body></html>");
        }

        /// <summary>The cbport in a state that is the base64 of a JSON object, else 0.</summary>
        public static int CallbackPort(string state)
        {
            if (string.IsNullOrEmpty(state))
                return 0;
            try
            {
                // A '+' of the base64 that was sent unescaped arrives as a space.
                var json = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(state.Replace(' ', '+'))));
                JToken port = json["cbport"];
                int value;
                return port != null && int.TryParse(port.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value > 0 && value < 65536 ? value : 0;
            }
            catch (Exception ex) when (ex is FormatException || ex is Newtonsoft.Json.JsonException)
            {
                return 0;
            }
        }
    }
}
