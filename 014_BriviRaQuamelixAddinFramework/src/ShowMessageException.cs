namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// A channel failure whose message is meant for the user as it is.
	/// </summary>
	public class ShowMessageException : ChannelException
	{
		public ShowMessageException(string message) : base(message) { }
		public ShowMessageException(string message, Exception innerException) : base(message, innerException) { }
	}
}
