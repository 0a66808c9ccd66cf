// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): the API client, made with the app's client
// id and secret (for the sign-in URL) or with an access token (for the account's calls). A call's
// request runs on the calling thread and its task is returned completed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VimeoDotNet.Enums;
using VimeoDotNet.Models;
using VimeoDotNet.Net;
using VimeoDotNet.Parameters;

namespace VimeoDotNet
{
    public class VimeoClient : IVimeoClient
    {
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly string accessToken;

        public VimeoClient(string clientId, string clientSecret)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
        }

        public VimeoClient(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public string GetOauthUrl(string redirectUri, IEnumerable<string> scope, string state)
        {
            if (string.IsNullOrEmpty(clientId))
                throw new InvalidOperationException("The sign-in URL needs the client id");
            var query = new ParameterDictionary
            {
                { "response_type", "code" },
                { "client_id", clientId },
                { "redirect_uri", redirectUri },
                { "state", state },
            };
            var scopes = scope == null ? new List<string>() : scope.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).ToList();
            if (scopes.Count > 0)
                query["scope"] = string.Join(" ", scopes);
            return ApiRequest.DefaultHost + "/oauth/authorize?" + query.ToQueryString();
        }

        public Task<User> GetAccountInformationAsync()
        {
            if (string.IsNullOrEmpty(accessToken))
                throw new InvalidOperationException("The account's calls need an access token");
            var request = new ApiRequest(Method.GET, "/me") { Authorization = "bearer " + accessToken };
            return Task.FromResult(request.Execute().Read<User>());
        }
    }
}
