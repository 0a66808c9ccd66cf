using Kick.ApiBase;

namespace Kick
{
    public static class ResponseHelper
    {
        /// <summary>
        /// Returns an error message based on calling <see cref="IResponse.ErrorMessage"/> or the provided message if <paramref name="obj"/>
        /// is null or its ErrorMessage is null.
        /// </summary>
        public static string GetErrorMessageOrDefault(this IResponse obj, string defaultMessage)
        {
            // Server errors are prefixed with the menu name. A null response or empty error
            // returns defaultMessage unchanged.
            if (obj != null && !string.IsNullOrEmpty(obj.ErrorMessage))
                return string.Format("The {0} server returned an error: {1}", Props.MenuName, obj.ErrorMessage);
            return defaultMessage;
        }
    }
}
