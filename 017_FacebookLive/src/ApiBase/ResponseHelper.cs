namespace FacebookLive.ApiBase
{
	public static class ResponseHelper
	{
		/// <summary>
		/// Treats a null response the same as an unsuccessful one.
		/// </summary>
		public static bool IsNullOrUnsuccessful(this IResponse response)
		{
			return response == null || !response.IsSuccessful;
		}

		/// <summary>
		/// The response's error message; defaultMessage when there is no response or it carries no
		/// message.
		/// </summary>
		public static string GetErrorMessageOrDefault(IResponse response, string defaultMessage)
		{
			string message = response == null ? null : response.ErrorMessage;
			return string.IsNullOrEmpty(message) ? defaultMessage : message;
		}
	}
}
