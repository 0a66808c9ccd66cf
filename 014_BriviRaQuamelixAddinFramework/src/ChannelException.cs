namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// A channel's failure to start or configure a stream, with its kind.
	/// </summary>
	public class ChannelException : Exception
	{
		public ChannelException(string message) : base(message) { }
		public ChannelException(string message, Exception innerException) : base(message, innerException) { }

		public ExceptionTypes ExceptionType { get; set; } = ExceptionTypes.Error;
	}
}
