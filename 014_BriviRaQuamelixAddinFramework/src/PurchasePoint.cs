/*
 * Holds string keys that name features and settings, and the purchase page address, as constants
 * for use elsewhere in this assembly.
 */
using QuameLix.CommonUtils;

namespace BriviRa.Quamelix.AddinFramework {
	#region Constants

	/// <summary>
	/// Has no access modifier, so the class is internal and only code in this assembly can read
	/// these constants; their values are fixed at compile time and copied into the code that uses
	/// them.
	/// </summary>
	class PurchasePoint
	{
		public const string DelayServerKey = "DelayServer";
		public const string InternalServerKey = "InternalServer";
		public const string ProjectorKey = "Projector";
		public const string MaxResKey = "MaxRes";
		public const string MaxFpsKey = "MaxFps";
		public const string SimulcastKey = "Simulcast";
		public const string StartStreamKey = "StartStream";
		public const string MaxPresetKey = "MaxPreset";
		public const string LocalStreamingKey = "LocalStreaming";
		public const string MultiStreamKey = "MultiStream";
		public const string GameSourceKey = "GameSource";
		public const string SkypeVideoSourceKey = "SkypeVideoSource";
		public const string AacKey = "AAC";
		public const string ElgatoKey = "ElgatoGameCapture";
		public const string RoxioKey = "RoxioGameCapture";
		public const string HauppaugeKey = "HauppaugeHdPvr";
		public const string Hauppauge2Key = "HauppaugeHdPvr2";
		/// <summary>
		/// The value differs from the name, so code that looks up this key must use the string as
		/// written.
		/// </summary>
		public const string UpgradeOrExtendKey = "XBC_USERDROPDETAIL";
		public const string EnableHWEncodersKey = "EnableHWEncoders";
		public const string ScenePreviewKey = "ScenePreview";
		public const string SceneEditKey = "SceneEdit";
		public const string AddSoundDeviceKey = "AddSoundDevice";
		public const string AudioPreviewKey = "AudioPreview";
		public const string SourceTransitionsKey = "SourceTransitions";
		public const string XVCDevicesKey = "xbc_vcam_devices";
		public const string XVCPropertiesKey = "xbc_vcam_properties";
		public const string TopMenuUpgrade = "XBC_TOPMENU_UPGRADE";

		/// <summary>
		/// Purchase page address, kept alongside the keys.
		/// </summary>
		public const string BuyPageUrl = "https://store.example/bc/buy#form";

	}
	#endregion
}
