namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// A failure that the plug-in has already reported to the user; nothing more is shown.
	/// </summary>
	public class HandledException : Exception
	{
		public HandledException(string message) : base(message) { }
		public HandledException(string message, Exception innerException) : base(message, innerException) { }
	}
}
