/*
 * Declares a delegate that checks a username and password pair and returns a bool.
 */
namespace BriviRa.Quamelix.AddIn
{
    internal delegate bool CheckCredentialsDelegate(string username, string password);
}
