// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): the client's members that the plug-in calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using VimeoDotNet.Models;

namespace VimeoDotNet
{
    public interface IVimeoClient
    {
        /// <summary>The authorize page's URL that starts the sign-in (authorization code grant).</summary>
        string GetOauthUrl(string redirectUri, IEnumerable<string> scope, string state);

        /// <summary>The signed-in account (/me).</summary>
        Task<User> GetAccountInformationAsync();
    }
}
