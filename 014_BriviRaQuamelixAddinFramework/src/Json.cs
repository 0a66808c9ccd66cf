/*
 * Gives code in this assembly the shared JavaScript string encoder from the common utilities.
 */
namespace BriviRa.Quamelix.AddinFramework
{
	using Newtonsoft.Json;
	using QuameLix.CommonUtils;

	internal class Json
	{
		public Json()
		{
		}

		public static string EncodeJsString(string s)
		{
			return Utils.EncodeJsString(s);
		}

	}
}
