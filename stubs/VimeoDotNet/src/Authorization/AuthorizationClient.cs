// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): the OAuth client of the app (client id and
// secret, sent as HTTP basic authentication to the token endpoint). A call's request runs on the
// calling thread and its task is returned completed.
using System;
using System.Text;
using System.Threading.Tasks;
using VimeoDotNet.Enums;
using VimeoDotNet.Models;
using VimeoDotNet.Net;
using VimeoDotNet.Parameters;

namespace VimeoDotNet.Authorization
{
    public class AuthorizationClient : IAuthorizationClient
    {
        private readonly string clientId;
        private readonly string clientSecret;

        public AuthorizationClient(string clientId, string clientSecret)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
        }

        public AccessTokenResponse GetAccessToken(string authorizationCode, string redirectUrl)
        {
            var request = new ApiRequest(Method.POST, "/oauth/access_token")
            {
                Authorization = "basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + clientSecret)),
                Form = new ParameterDictionary
                {
                    { "grant_type", "authorization_code" },
                    { "code", authorizationCode },
                    { "redirect_uri", redirectUrl },
                },
            };
            return request.Execute().Read<AccessTokenResponse>();
        }

        /// <summary>A token that the API answers 401 (or 403) for is not good; any other failure throws.</summary>
        public Task<bool> VerifyAccessTokenAsync(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
                return Task.FromResult(false);
            var request = new ApiRequest(Method.GET, "/oauth/verify") { Authorization = "bearer " + accessToken }.Execute();
            if (request.StatusCode == 401 || request.StatusCode == 403)
                return Task.FromResult(false);
            request.Read<Newtonsoft.Json.Linq.JObject>();
            return Task.FromResult(true);
        }
    }
}
