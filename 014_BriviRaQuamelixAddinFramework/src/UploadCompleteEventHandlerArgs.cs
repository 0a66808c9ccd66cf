namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// Arguments of UploaderBase's upload complete event.
	/// </summary>
	public class UploadCompleteEventHandlerArgs : EventArgs
	{
	}
}
