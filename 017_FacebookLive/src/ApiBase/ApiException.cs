using System;

namespace FacebookLive.ApiBase
{
	public class ApiException : Exception
	{
		public ApiException(string message) : base(message) { }

		public ApiException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// Prefers the inner exception's message, so errors built with an empty message still show
		/// text.
		/// </summary>
		public override string Message
		{
			get
			{
				return (InnerException != null && !String.IsNullOrEmpty(InnerException.Message))
					? InnerException.Message
					: base.Message;
			}
		}
	}
}
