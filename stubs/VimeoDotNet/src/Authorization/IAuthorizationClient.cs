// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): the OAuth members that the plug-in calls.
using System.Threading.Tasks;
using VimeoDotNet.Models;

namespace VimeoDotNet.Authorization
{
    public interface IAuthorizationClient
    {
        /// <summary>Exchanges the sign-in's code for an access token.</summary>
        AccessTokenResponse GetAccessToken(string authorizationCode, string redirectUrl);

        /// <summary>Whether the token is still good (/oauth/verify): false when the API refuses it.</summary>
        Task<bool> VerifyAccessTokenAsync(string accessToken);
    }
}
