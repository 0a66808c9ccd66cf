using System;
using FacebookLive.ApiBase;

namespace FacebookLive
{
	/// <summary>
	/// An error that the Graph API reported itself (its error object), as opposed to a failed
	/// request; its message is the one the service gave.
	/// </summary>
	public class FacebookApiException : ApiException
	{
		public FacebookApiException(string message) : base(message) { }

		public FacebookApiException(string message, Exception innerException) : base(message, innerException) { }
	}
}
