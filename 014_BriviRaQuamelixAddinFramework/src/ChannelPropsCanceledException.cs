namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// Thrown by a settings dialog's constructor when the user cancels its setup wizard, so the
	/// channel is not added.
	/// </summary>
	public class ChannelPropsCanceledException : Exception
	{
		public ChannelPropsCanceledException(string message) : base(message) { }
	}
}
