namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// Arguments of UploaderBase's upload start event.
	/// </summary>
	public class UploadStartEventHandlerArgs : EventArgs
	{
	}
}
