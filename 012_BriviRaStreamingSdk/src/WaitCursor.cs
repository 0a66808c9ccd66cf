namespace BriviRa.StreamingSdk
{
	/// <summary>
	/// The SDK's name for the framework's wait cursor: shows the wait cursor until disposed.
	/// </summary>
	public class WaitCursor : BriviRa.Quamelix.AddinFramework.WaitCursor
	{
	}
}
