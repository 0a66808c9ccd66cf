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

		/// <summary>
		/// Whether the host signs the account out on this error.
		/// </summary>
		public bool Deauthorize { get; set; }

		/// <summary>
		/// Whether the host opens the channel's settings on this error.
		/// </summary>
		public bool EditChannel { get; set; }
	}
}
