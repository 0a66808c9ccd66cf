namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// Arguments of UploaderBase's progress event.
	/// </summary>
	public class ProgressChangedEventHandlerArgs : EventArgs
	{
	}
}
