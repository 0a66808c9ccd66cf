namespace BriviRa.Quamelix.AddinFramework
{
	/// <summary>
	/// What the host hands a channel's settings dialog when it creates it: the host, the channel,
	/// whether the setup wizard opens first, and extra values (such as "devDebug") by name.
	/// </summary>
	public class ChannelPropsArgs : CustomProperties<string>
	{
		public bool ShowWizardOnLoad { get; set; }
		public IAddinHost AddinHost { get; set; }
		public Channel Channel { get; set; }
	}
}
