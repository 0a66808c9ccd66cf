/*
 * Extension that formats a reply's error text as "The <MenuName> server returned an error:
 * <text>". It returns the default when the reply is null or its error text is empty.
 */
namespace DailyMotion
{
    public static class ResponseHelper
    {
        #region Extension Methods

        public static string GetErrorMessageOrDefault(this ApiBase.IResponse obj, string defaultMessage)
        {
            return obj == null || string.IsNullOrEmpty(obj.ErrorMessage) ? defaultMessage : string.Format("The {0} server returned an error: {1}", frmDailyMotion.MenuName, obj.ErrorMessage);
        }

        #endregion Extension Methods
    }
}
