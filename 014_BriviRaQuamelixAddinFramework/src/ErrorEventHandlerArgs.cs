namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// Arguments of UploaderBase's error event.
	/// </summary>
	public class ErrorEventHandlerArgs : EventArgs
	{
	}
}
