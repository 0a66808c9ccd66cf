using QuameLix.ControlLibrary;

namespace Kick
{
    internal partial class ExternalAuth
    {
        /// <summary>
        /// The waiting dialog shown while the sign-in runs in the external browser; the callback
        /// closes it.
        /// </summary>
        private CefForm cefExternalAuth;
    }
}
