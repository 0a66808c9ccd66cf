// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): the answer of the OAuth token endpoint.
using Newtonsoft.Json;

namespace VimeoDotNet.Models
{
    public class AccessTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        /// <summary>The account that the token stands for.</summary>
        [JsonProperty("user")]
        public User User { get; set; }
    }
}
