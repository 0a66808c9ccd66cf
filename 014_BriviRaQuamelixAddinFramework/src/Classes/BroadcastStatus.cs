/*
 * Groups string constants naming broadcast stages: initiating a stream, acquiring configuration,
 * connecting, restarting, going live, sending frames, recording locally and choosing a server.
 * Each value is the member name prefixed with BroadcastStatus_, except AcquiringConfig and
 * AcquiringConfigLR, whose values spell out Configuration.
 */
namespace BriviRa.Quamelix.AddinFramework.Classes {

	public class BroadcastStatus {
		//Starting Stream
		public const string InitiatingStream = "BroadcastStatus_InitiatingStream";
		public const string InitiatingStreamLR = "BroadcastStatus_InitiatingStreamLR";
		//Acquiring config
		public const string AcquiringConfig = "BroadcastStatus_AcquiringConfiguration";
		public const string AcquiringConfigLR = "BroadcastStatus_AcquiringConfigurationLR";
		//Connecting
		public const string Connecting = "BroadcastStatus_Connecting";
		//Restarting
		public const string Restarting = "BroadcastStatus_Restarting";
		public const string Connected = "BroadcastStatus_Connected";
		//Live
		public const string Live = "BroadcastStatus_Live";
		//SendingFrames
		public const string SendingFrames = "BroadcastStatus_SendingFrames";
		//Recording locally
		public const string RecordingLocally = "BroadcastStatus_RecordingLocally";
		/// <summary>
		/// RecordingLocally2 has its own value, distinct from RecordingLocally, and the same holds
		/// for the two Paused keys.
		/// </summary>
		public const string RecordingLocally2 = "BroadcastStatus_RecordingLocally2";
		public const string RecordingLocally_Paused = "BroadcastStatus_RecordingLocally_Paused";
		public const string RecordingLocally_Paused1 = "BroadcastStatus_RecordingLocally_Paused1";
		//Choosing best server
		public const string GettingBestServer = "BroadcastStatus_GettingBestServer";
		//Found best: {0}
		public const string BestServerFound = "BroadcastStatus_BestServerFound";
	}
}
