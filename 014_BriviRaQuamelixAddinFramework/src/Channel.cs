/*
 * Holds one output channel's settings and turns them into the channel XML used for broadcasting or
 * recording. These settings cover the target URL, the stream key, video and audio encoder options,
 * recording options and hotkeys. ToXmlDocument is the main path: it normalises a few properties
 * and picks an encoder branch by matching VCodec against the encoder key constants. It then builds
 * the codec string of '&'-separated 'key:value' parameters and appends extra Video nodes, audio
 * settings, extra XML and the hotkey. Free-form options live in a string dictionary reached
 * through SetRtmpConfig and GetRtmpConfig, and GetExtraConfig and SetExtraConfig turn it into a
 * backslash-separated list and back. CreateFromQuery builds a channel from a URL query string, and
 * CopyFrom and CopyFrom2 merge fields by reflection. Several getters, and ToXmlDocument itself,
 * write back to properties, so the order of calls affects the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuameLix.ControlLibrary;
using System.Xml;
using BriviRa.Quamelix.AddinFramework.Classes;
using System.Web;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Reflection;
using QuameLix.CommonUtils;
using System.Linq.Expressions;
using QuameLix.ControlLibrary.Extensions;
using System.IO;
using System.Globalization;

namespace BriviRa.Quamelix.AddinFramework {
    /// <summary>
    /// Serializable channel definition. Most properties are plain strings holding numbers, such as
    /// bitrates with a trailing "k" like "2500k", and they are parsed with the invariant culture
    /// only at the point of use.
    /// </summary>
    [Serializable]
    public class Channel {
        /// <summary>
        /// Each alternative pairs a label with the value after the comma, for example
        /// 'medium,medium'. The list is wrapped in parentheses so it can be embedded in a larger
        /// pattern.
        /// </summary>
        public const String InternalX264Presets2 = "(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)";
        /// <summary>
        /// Same list as InternalX264Presets2, but anchored with ^ and $ so that a match must cover
        /// the whole input string.
        /// </summary>
        public const String InternalX264Presets = "^(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)$";
        /// <summary>
        /// Label/value pairs for the NVENC presets. The label may contain spaces and the value is
        /// the upper-case token after the comma, e.g. 'High Performance,HP'.
        /// </summary>
        public const String InternalNVENCPresets = "(Default,DEFAULT|High Performance,HP|High Quality,HQ|Low Latency,LOW_LATENCY_DEFAULT|Low Latency High Performance,LOW_LATENCY_HP|Low Latency High Quality,LOW_LATENCY_HQ|Bluray,BD)";
        /// <summary>
        /// Shorter label/value preset list. 'Quality' maps to DEFAULT here, so labels do not line
        /// up with the full NVENC list above.
        /// </summary>
        public const String InternalNVENCStreamPresets = "(Performance,HP|Quality,DEFAULT|Max Quality,HQ)";
        /// <summary>
        /// P1..P7 labels map to identical values. The constant name marks them as the V12 variant
        /// of the stream presets.
        /// </summary>
        public const String InternalNVENCStreamPresetsV12 = "(P1,P1|P2,P2|P3,P3|P4,P4|P5,P5|P6,P6|P7,P7)";

        /// <summary>
        /// Classic Windows path length limit. BandwidthTestLogfile trims its result to fit within
        /// it.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// ExtraConfig key behind IsPreInstalled. It is stored like any other rtmp config entry and
        /// is serialized by GetExtraConfig when its value is "1".
        /// </summary>
        const String PreInstalled = "preinst";

        /// <summary>
        /// Backing store for Quality. The getter hides it unless CBR is exactly "0".
        /// </summary>
        String _quality;
        String _vCodec;
        /// <summary>
        /// Lazily created by the ExtraConfig property. CopyFrom2 merges it entry by entry instead
        /// of replacing the reference.
        /// </summary>
        Dictionary<String, String> _extraConfig;
        Boolean _dontUseDefaultMixerResolution;
        /// <summary>
        /// Process-wide cache for SaveVideoSize, shared by every Channel and Video. It is filled on
        /// first read and never reset here.
        /// </summary>
        static Boolean? saveVideoSize;
        Boolean _dontUseDefaultMixerFPS;
        /// <summary>
        /// Process-wide cache for SaveVideoFps, filled on first read like saveVideoSize.
        /// </summary>
        static Boolean? saveVideoFps;
        String _aCodec;
        String _rebroadcastChannels;

        /// <summary>
        /// ExtraConfig key read by CalculateDelayTime to fill DelayTime.
        /// </summary>
        public const String RTMP_DelayName = "rtmp_delay";
        public const String RTMP_2chName = "rtmp_2ch";

        /// <summary>
        /// Names of ExtraConfig entries, used as keys for SetRtmpConfig and GetRtmpConfig.
        /// RenderDevId is redirected to RenderDevId2 when StaticClass.UseBMSDKEnumForPlayout is
        /// set.
        /// </summary>
        public class RtmpConfig {
            public const String SkipStreamChannelCheck = "SkipStreamChannelCheck";
            public const String RenderDevId = "RenderDevId";
            public const String RenderDevId2 = "RenderDevId2";
            public const String RenderDevFormat = "RenderDevFormat";
            public const String RenderClsId = "RenderClsId";
            public const String SaveAnnounceCreds = "SaveAnnounceCreds";
            public const String UseFtl = "useFtl";
            public const String RtmpConfig_OptimizeYT = "optimizeYT";
            public const String RtmpConfig_Opt_SegConv = "opt_segconv";
            public const String RtmpConfig_FlashVer = "rtmp_flashver";
            public const String RtmpConfig_Username = "rtmp_user";
            public const String RtmpConfig_Password = "rtmp_pwd";
            public const String RtmpConfig_NIC = "rtmp_nic";
            public const String RtmpConfig_ForceNIC = "rtmp_forcenic";
            public const String RtmpConfig_DefaultMaxBitrate = "DefaultMaxBitrate";
            public const String RtmpConfig_BwMsgSize = "rtmp_bwmsgsize";
            public const String IsRecordingFilePathSet = "IsRecordingFilePathSet";
            public const String SkipStreamMonitor = "SkipStreamMonitor";
            public const String SkipCheckStreamVsStageResolutionFps = "SkipCheckStreamVsStageResolutionFps";
            public const String IsCpuTestRecordingFile = "IsCpuTestRecordingFile";
            public const String SkipUpdateCaption = "SkipUpdateCaption";
            public const String IsCreatedFromQuery = "IsCreatedFromQuery";
            public const String TargetSceneId = "TargetSceneId";
            public const String EnhancedBroadcasting = "enhbroadcast";
            public const String EnhancedBroadcasting_MaximumBitrateAuto = "enhbroadcast_maxbitrate_auto";
            public const String EnhancedBroadcasting_MaximumBitrate = "enhbroadcast_maxbitrate";
            public const String EnhancedBroadcasting_ReservedEncoderSessionsAuto = "enhbroadcast_resencsessions_auto";
            public const String EnhancedBroadcasting_ReservedEncoderSessions = "enhbroadcast_resencsessions";
            public const String EnhancedBroadcasting_Multicanvas = "enhbroadcast_multicanvas";
            public const String MultitrackVideo = "multitrack_video";
            public const String MultitrackVideo_MaximumBitrateAuto = "multitrack_video_maxbitrate_auto";
            public const String MultitrackVideo_MaximumBitrate = "multitrack_video_maxbitrate";
            public const String MultitrackVideo_ReservedEncoderSessionsAuto = "multitrack_video_resencsessions_auto";
            public const String MultitrackVideo_ReservedEncoderSessions = "multitrack_video_resencsessions";
            public const String RtmpConfig_OptBpmVideo = "opt_bpmvideo";
            public const String RtmpConfig_UseRtmpsUrl = "use_rtmps_url";
            public const String YouTubeDualFormatVerticalStreamKey = "verticalStreamKey";
        }

        /// <summary>
        /// Values for RecordingFileType. ToXmlDocument writes them into the "filetype" attribute,
        /// and for RenderDev and RenderClsId it also fills File from the matching config entry.
        /// </summary>
        public class RecordingFileTypes {
            public const String Flv = "flv";
            public const String Mp4 = "mp4";
            public const String Mov = "mov";
            public const String Avi = "avi";
            public const String RenderDev = "renderdev";
            public const String RenderClsId = "renderclsid";
            public const String Ftl = "ftl";
            public const String RtpMpegTs = "rtp_mpegts";
            public const String MpegTs = "mpegts";
            public const String Rtsp = "rtsp";
        }

        /// <summary>
        /// Values for ServiceType. Only "whip" is checked in this class, through IsWhipServiceType.
        /// </summary>
        public class ServiceTypes {
            public const String RTMP = "rtmp";
            public const String WHIP = "whip";
            public const String SRT = "srt";
            /// <summary>
            /// Default equals RTMP, so code that compares ServiceType with Default treats both the
            /// same.
            /// </summary>
            public const String Default = "rtmp";
            public const String RTSP = "rtsp";
        }

        /// <summary>
        /// Encoder keys, display names and short hardware codec ids. GetVideoCodecName,
        /// GetHwcodecName and GetVideoCodecKey translate between these three forms, and
        /// ToXmlDocument picks its branch by regex-matching VCodec against the keys.
        /// </summary>
        public const String X264EncoderName = "x264";
        public const String X264EncoderKey = "libx264ext";
        public const String QuickSyncExtEncoderName = "Quick Sync H.264";
        public const String QuickSyncExtEncoderKey = "libh264qsext";
        public const String QuickSync2ExtEncoderKey = "libh264qs2ext";
        public const String QuickSync2ExtEncoderKey_HwCodec = "qsv";
        public const String QuickSyncHevcEncoderName = "Quick Sync H.265";
        public const String QuickSyncHevcEncoderKey = "libhevcqs2ext";
        public const String QuickSyncHevcEncoderKey_HwCodec = "qshevc";
        public const String AV1QuickSyncExtEncoderName = "Quick Sync AV1";
        public const String AV1QuickSync2ExtEncoderKey = "libav1qs2ext";
        public const String AV1QuickSync2ExtEncoderKey_HwCodec = "qsav1";
        public const String VideoCodecEngineExtEncoderName = "AMD VCE H.264";
        public const String VideoCodecEngineExtEncoderKey = "libh264vceext";
        public const String VideoCodecEngine2ExtEncoderKey = "libh264vce2ext";
        public const String VideoCodecEngine2ExtEncoderKey_HwCodec = "vce2";
        public const String VCEHevcEncoderName = "AMD VCE H.265";
        public const String VCEHevcEncoderKey = "libhevcvce2ext";
        public const String VCEHevcEncoderKey_HwCodec = "vcehevc";
        public const String NVENCExtEncoderName = "NVENC H.264";
        public const String NVENCExtEncoderKey = "libh264nvext";
        public const String NVENCExtEncoderKey_HwCodec = "nvenc";
        public const String NVENCExtEncoderKey_HwCodec2 = "nvh264"; //EB ID
        public const String NVENCHevcEncoderName = "NVENC H.265";
        public const String NVENCHevcEncoderKey = "libhevcnvext";
        public const String NVENCHevcEncoderKey_HwCodec = "nvhevc";
        public const String AV1NVencExtEncoderName = "NVENC AV1";
        public const String AV1NVencExtEncoderKey = "libav1nvext";
        public const String AV1NVencExtEncoderKey_HwCodec = "nvav1";
        public const String AV1AMDExtEncoderName = "AMD VCE AV1";
        public const String AV1AMDExtEncoderKey = "libav1vce2ext";
        public const String AV1AMDExtEncoderKey_HwCodec = "vceav1";
        public const String AVerMediaHwCaptureFilterName = "AVerMedia HD Capture C985";
        public const String AVerMediaHwCaptureFilterNameP = "AVerMedia C875 Capture";
        public const String AVerMediaHwEncoderName = "AVerMedia H.264 Encoder";
        public const String AVerMediaHwEncoderNameP = "AVerMedia C875 H264 Encoder";
        public const String AVerMediaHwEncoderKey = "libh264aver";
        public const Int32 AverMediaHwEncoderMaxBitrate = 20000;
        public const Int32 AverMediaHwEncoderMinBitrate = 300;

        /// <summary>
        /// Parameter name for the NVENC rate control mode. The values written to it are "1" or "32"
        /// on the VBR path and "2" or "16" on the CBR path.
        /// </summary>
        const String exRateControlMode = "ex:rateControlMode";

        public const String VideoCodecEngineExProfileDefault = "77"; //Main
        public const String QuickSyncExProfileDefault = "100"; //High
        public const String NVENCExProfileDefault = "100"; //High

        public const String NdiChannelName = "XBC_NDIStream";

        /// <summary>
        /// CodecCaps is created here and has a private setter, so every channel has a non-null
        /// capabilities object. Its values start out null and count as "not supported" in the == 1
        /// checks.
        /// </summary>
        public Channel() {
            CodecCaps = new CodecCapProps();
        }

        /// <summary>
        /// Global setting shared by all channels. ToXmlDocument writes it as rtmp_h264opt on the
        /// CBR path when it is zero or above, and writes null when it is negative.
        /// </summary>
        public static sbyte rtmp_h264opt = 1;

        /// <summary>
        /// Stored in ExtraConfig under rtmp_flashver, so it travels with the extraConfig attribute
        /// rather than as its own XML attribute.
        /// </summary>
        public String FlashUserAgent {
            get { return GetRtmpConfig(RtmpConfig.RtmpConfig_FlashVer); }
            internal set { SetRtmpConfig(RtmpConfig.RtmpConfig_FlashVer, value); }
        }

        /// <summary>
        /// Writes go straight into ExtraConfig, replacing any earlier value for the key. In BM SDK
        /// playout mode the render device id is stored under RenderDevId2 and URI-escaped, and
        /// GetRtmpConfig undoes the redirection and the escaping. A null value is stored as is, and
        /// GetExtraConfig then leaves the entry out.
        /// </summary>
        public void SetRtmpConfig(String configKey, String configValue) {
            if (StaticClass.UseBMSDKEnumForPlayout && RtmpConfig.RenderDevId.Equals(configKey)) {
                configKey = RtmpConfig.RenderDevId2;
                configValue = Utils.SafeEscapeDataString(configValue);
            }
            ExtraConfig[configKey] = configValue;
        }

        /// <summary>
        /// Returns "" for a missing key, never null unless null was stored. Reading RenderDevId in
        /// BM SDK mode is redirected to RenderDevId2 and unescaped, mirroring SetRtmpConfig.
        /// </summary>
        public String GetRtmpConfig(String configKey) {
            if (StaticClass.UseBMSDKEnumForPlayout && RtmpConfig.RenderDevId.Equals(configKey)) configKey = RtmpConfig.RenderDevId2;
            String configVal = ExtraConfig.ContainsKey(configKey) ? ExtraConfig[configKey] : "";
            if (!String.IsNullOrEmpty(configVal) && RtmpConfig.RenderDevId2.Equals(configKey)) configVal = Utils.SafeUnescapeDataString(configVal);
            return configVal;
        }

        public String PluginVersion { get; set; }

        public String CodecCommands { get; set; }

        public String CodecCommandsCustom { get; set; }

        public String[] X264Presets { get; set; }

        public String[] NVENCPresets { get; set; }

        public String ServiceName { get; set; }

        public String Name { get; set; }

        public String DisplayName { get; set; }

        public String Description { get; set; }

        public String RtmpUrl { get; set; }

        public String PreferredRtmpUrl { get; set; }

        public String StreamName { get; set; }

        public String ServiceType { get; set; }

        public String ServerUrl { get; set; }

        /// <summary>
        /// Builds a per-user log path under LocalApplicationData, in a product folder and a
        /// subfolder named after ChannelList.UserMail. Invalid path characters in the channel name
        /// are replaced with "_".
        /// </summary>
        public String BandwidthTestLogfile {
            get {
                String dFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "QuameLix\\" + StaticClass.ProductNameShort, ChannelList.UserMail);
                String dFileName = String.Format("bwtestlogs [{0}].txt", QuameLix.CommonUtils.Utils.ReplaceInvalidPathFileCharacters(Name, "_"));
                String p = Path.Combine(dFolder, dFileName);
                // A path longer than 260 characters is cut to 254 characters and ".txt" is added,
                // giving 258 characters. This can cut through the channel name and its closing
                // bracket.
                if (p.Length > MAX_PATH) {
                    p = p.Substring(0, MAX_PATH - 6) + ".txt";
                }
                return p;
            }
        }

        internal String Directory { get; set; }

        public String Link { get; set; }

        /// <summary>
        /// x264 preset
        /// </summary>
        public String Preset { get; set; }
        public String Framerate { get; set; }

        /// <summary>
        /// Frametime in 100-nanosecond units
        /// </summary>
        public String Frametime { get; set; }
        public String FrametimeMode { get; set; }
        public String VBitRate { get; set; } //deprecated
        public String ABitRate { get; set; }
        /// <summary>
        /// Quality is only visible when CBR is "0". With CBR "1" or "2" the getter returns "" even
        /// though a value is stored, so encoder branches that test Quality skip it automatically.
        /// </summary>
        public String Quality {
            get { return CBR == "0" ? _quality : ""; }
            set { _quality = value; }
        }
        /// <summary>
        /// Never returns null: a null backing value is replaced with "" on first read. The
        /// Regex.IsMatch calls on VCodec depend on this.
        /// </summary>
        public String VCodec {
            get { return _vCodec ?? (_vCodec = ""); }
            set { _vCodec = value; }
        }
        public String Username { get; set; }
        public String Password { get; set; }
        public String StreamChannel { get; set; }
        public String AudioFormat { get; set; }
        public String AudioFormat2 { get; set; }
        /// <summary>
        /// The width to which the video output will be resized (only if ResizeEx is TRUE)
        /// </summary>
        public Int32 VideoWidth { get; set; }
        /// <summary>
        /// The height to which the video output will be resized (only if ResizeEx is TRUE)
        /// </summary>
        public Int32 VideoHeight { get; set; }
        public String AspectMode { get; set; }
        public Boolean RecordStream { get; set; }
        public String RecordingFileType { get; set; }
        public String MaxBitrate { get; set; }
        public String BufferSize { get; set; }
        public String BufferTime { get; set; }
        public String ExtraPropsXml { get; set; }

        /// <summary>
        /// Lazily created dictionary behind all rtmp config entries. Keys are case-sensitive and
        /// values may be null or empty.
        /// </summary>
        protected Dictionary<String, String> ExtraConfig {
            get { return _extraConfig ?? (_extraConfig = new Dictionary<String, String>()); }
        }

        /// <summary>
        /// True only when a resolution override is requested, either globally through SaveVideoSize
        /// or on this channel, and both VideoWidth and VideoHeight are positive. A 1280x0 size
        /// therefore reports false.
        /// </summary>
        public Boolean DontUseDefaultMixerResolution {
            get {
                return (SaveVideoSize || _dontUseDefaultMixerResolution) && VideoHeight > 0 && VideoWidth > 0;
            }
            set { _dontUseDefaultMixerResolution = value; }
        }

        /// <summary>
        /// Read once through StaticClass.CheckConfig and cached for the rest of the process.
        /// </summary>
        internal static Boolean SaveVideoSize {
            get { return saveVideoSize ?? (saveVideoSize = StaticClass.CheckConfig<Boolean>("SAVEVIDEOSIZE", "savevideosize", true)).Value; }
        }

        /// <summary>
        /// The semantics of this is as follows:
        /// 
        /// 1. If DontUseDefaultMixerFPS == true then a valid frametime MUST be set. Otherwise, DontUseDefaultMixerFPS is set to FALSE.
        /// </summary>
        public Boolean DontUseDefaultMixerFPS {
            // The getter rewrites the stored flag. When the override applies, the flag becomes
            // true only if Frametime parses as a positive integer. For example, "333333" gives
            // true, while "0" or "abc" gives false. Once it is false and SaveVideoFps is off,
            // later Frametime changes do not turn it back on.
            get {
                if (SaveVideoFps || _dontUseDefaultMixerFPS) {
                    _dontUseDefaultMixerFPS = !String.IsNullOrEmpty(Frametime);
                    if (_dontUseDefaultMixerFPS) {
                        Int32 time;
                        _dontUseDefaultMixerFPS = Int32.TryParse(Frametime, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out time) && time > 0;
                    }
                }
                return _dontUseDefaultMixerFPS;
            }
            set { _dontUseDefaultMixerFPS = value; }
        }

        /// <summary>
        /// Read once through StaticClass.CheckConfig and cached, like SaveVideoSize.
        /// </summary>
        internal static Boolean SaveVideoFps {
            get { return saveVideoFps ?? (saveVideoFps = StaticClass.CheckConfig<Boolean>("SAVEVIDEOFPS", "savevideofps", true)).Value; }
        }

        public String ACodec {
            get { return _aCodec ?? (_aCodec = ""); }
            set { _aCodec = value; }
        }

        internal String[] CommandsFiles { get; set; }

        /// <summary>
        /// The users input delay
        /// </summary>
        public Int32 Delay { get; set; }

        public Int16 RunState { get; set; }

        public DateTime StoppedWithDelayTime { get; set; }

        /// <summary>
        /// The delay time
        /// </summary>
        public Int32 DelayTime { get; set; }

        /// <summary>
        /// Property for the Service Token
        /// </summary>
        internal String Token { get; set; }

        /// <summary>
        /// Never null. ToXml(string) uses its own argument rather than this property, and this
        /// value is only written as the rebroadcastChannels attribute when non-empty.
        /// </summary>
        internal String RebroadcastChannels {
            get { return _rebroadcastChannels ?? (_rebroadcastChannels = ""); }
            set { _rebroadcastChannels = value; }
        }

        public String HotkeyXml { get; set; }
        public String AdsHotkeysXml { get; set; }
        /// <summary>
        /// ToXmlDocument sets this to 0 whenever DontUseDefaultMixerResolution is false, so it only
        /// survives when an explicit resolution is in use.
        /// </summary>
        public Int32 ResizeEx { get; set; }
        /// <summary>
        /// Mode string "0", "1" or "2". ToXmlDocument turns null or "" into "0" before branching.
        /// "2" adds filler options in the x264 and NVENC branches.
        /// </summary>
        public String CBR { get; set; }
        public Boolean AdaptiveBR { get; set; }
        public Boolean TwoPass { get; set; }
        public Boolean LookAhead { get; set; }
        public Boolean SpatialAQ { get; set; }
        public Boolean TemporalAQ { get; set; }
        public String KeyInt { get; set; }
        public Decimal BFrames { get; set; }

        /// <summary>
        /// Encoder capabilities used to clamp B-frames and to gate lookahead and temporal AQ. A
        /// null value counts as unsupported.
        /// </summary>
        public CodecCapProps CodecCaps { get; private set; }

        /// <summary>
        /// When null, no multitrack attribute is written. When set, ToXmlDocument writes it as "0",
        /// "1" or "2".
        /// </summary>
        public Boolean? Multitrack { get; set; }
        public String AddAudioTracks { get; set; }
        public Boolean VideoNoise { get; set; }

        /// <summary>
        /// Stored as "1" or "" in ExtraConfig. Because GetExtraConfig skips empty values, setting
        /// it false removes it from the serialized extra config.
        /// </summary>
        public Boolean IsPreInstalled {
            get { return GetRtmpConfig(PreInstalled) == "1"; }
            set { SetRtmpConfig(PreInstalled, value ? "1" : ""); }
        }

        public String File { get; set; }

        /// <summary>
        /// Builds a single &lt;HotKey/&gt; element whose name is "Broadcaster_ToggleBroadcast_"
        /// plus Name, and whose description is a localized "Start/stop {0} broadcast" text. The
        /// description uses DisplayName, or Name when DisplayName is blank.
        /// </summary>
        public static String GetDefaultHotkeyXml(Channel channel) {
            var name = channel.Name;
            var text = String.IsNullOrWhiteSpace(channel.DisplayName) ? name : channel.DisplayName;
            var xdHotkey = new XmlDocument();
            xdHotkey.LoadXml("<HotKey/>");
            Xml.SetAttribute(xdHotkey, xdHotkey.FirstChild, "name", Xml.XmlEscape("Broadcaster_ToggleBroadcast_" + name));
            Xml.SetAttribute(xdHotkey, xdHotkey.FirstChild, "desc", Xml.XmlEscape(String.Format(QuameLix.Localization.Localize.Localizer.GetLocalizedText("BroadcasterToggleBroadcast", "Start/stop {0} broadcast"), text)));
            return xdHotkey.OuterXml;
        }

        public String GetDefaultHotkeyXml() {
            return GetDefaultHotkeyXml(this);
        }

        /// <summary>
        /// An exact key match is tried first. Otherwise the substring checks below handle keys that
        /// carry extra parameters, such as "libh264nvext&amp;ex:preset:P4". A key matching nothing
        /// is returned unchanged as its own display name.
        /// </summary>
        public static String GetVideoCodecName(String key) {
            switch (key) {
                case QuickSyncExtEncoderKey:
                case QuickSync2ExtEncoderKey:
                    return QuickSyncExtEncoderName;
                case QuickSyncHevcEncoderKey:
                    return QuickSyncHevcEncoderName;
                case AV1QuickSync2ExtEncoderKey:
                    return AV1QuickSyncExtEncoderName;
                case VideoCodecEngineExtEncoderKey:
                case VideoCodecEngine2ExtEncoderKey:
                    return VideoCodecEngineExtEncoderName;
                case VCEHevcEncoderKey:
                    return VCEHevcEncoderName;
                case AV1AMDExtEncoderKey:
                    return AV1AMDExtEncoderName;
                case NVENCExtEncoderKey:
                    return NVENCExtEncoderName;
                case NVENCHevcEncoderKey:
                    return NVENCHevcEncoderName;
                case AV1NVencExtEncoderKey:
                    return AV1NVencExtEncoderName;
                case AVerMediaHwEncoderKey:
                    return AVerMediaHwEncoderName;
            }
            // The containment tests run in this order and the first hit wins. Any key containing
            // "libx264ext" is reported as x264 before the hardware keys are tried.
            return key.Contains(X264EncoderKey)
                ? X264EncoderName
                : key.Contains(AV1NVencExtEncoderKey)
                    ? AV1NVencExtEncoderName
                    : key.Contains(AV1QuickSync2ExtEncoderKey)
                        ? AV1QuickSyncExtEncoderName
                        : key.Contains(AV1AMDExtEncoderKey)
                            ? AV1AMDExtEncoderName
                            : key.Contains(QuickSyncExtEncoderKey) || key.Contains(QuickSync2ExtEncoderKey)
                                ? QuickSyncExtEncoderName
                                : key.Contains(QuickSyncHevcEncoderKey)
                                    ? QuickSyncHevcEncoderName
                                    : key.Contains(NVENCExtEncoderKey)
                                        ? NVENCExtEncoderName
                                        : key.Contains(NVENCHevcEncoderKey)
                                            ? NVENCHevcEncoderName
                                            : key.Contains(VideoCodecEngineExtEncoderKey) || key.Contains(VideoCodecEngine2ExtEncoderKey)
                                                ? VideoCodecEngineExtEncoderName
                                                : key.Contains(VCEHevcEncoderKey)
                                                    ? VCEHevcEncoderName
                                                    : key;
        }

        /// <summary>
        /// Maps an encoder key to its short hardware codec id. Keys without an id (x264, the first
        /// QuickSync and VCE keys, and AVerMedia) return null.
        /// </summary>
        public static String GetHwcodecName(String key) {
            if (VideoCodecEngine2ExtEncoderKey.Equals(key)) return VideoCodecEngine2ExtEncoderKey_HwCodec;
            if (VCEHevcEncoderKey.Equals(key)) return VCEHevcEncoderKey_HwCodec;
            if (AV1AMDExtEncoderKey.Equals(key)) return AV1AMDExtEncoderKey_HwCodec;
            if (NVENCExtEncoderKey.Equals(key)) return NVENCExtEncoderKey_HwCodec;
            if (NVENCHevcEncoderKey.Equals(key)) return NVENCHevcEncoderKey_HwCodec;
            if (AV1NVencExtEncoderKey.Equals(key)) return AV1NVencExtEncoderKey_HwCodec;
            if (AV1QuickSync2ExtEncoderKey.Equals(key)) return AV1QuickSync2ExtEncoderKey_HwCodec;
            if (QuickSync2ExtEncoderKey.Equals(key)) return QuickSync2ExtEncoderKey_HwCodec;
            if (QuickSyncHevcEncoderKey.Equals(key)) return QuickSyncHevcEncoderKey_HwCodec;
            return null;
        }

        /// <summary>
        /// Inverse of GetHwcodecName. Both "nvenc" and "nvh264" map to the NVENC H.264 key, while
        /// the reverse mapping always yields "nvenc". Unknown ids return null.
        /// </summary>
        public static String GetVideoCodecKey(String hwcodec)
        {
            if (VideoCodecEngine2ExtEncoderKey_HwCodec.Equals(hwcodec)) return VideoCodecEngine2ExtEncoderKey;
            if (VCEHevcEncoderKey_HwCodec.Equals(hwcodec)) return VCEHevcEncoderKey;
            if (AV1AMDExtEncoderKey_HwCodec.Equals(hwcodec)) return AV1AMDExtEncoderKey;
            if (NVENCExtEncoderKey_HwCodec.Equals(hwcodec) || NVENCExtEncoderKey_HwCodec2.Equals(hwcodec)) return NVENCExtEncoderKey;
            if (NVENCHevcEncoderKey_HwCodec.Equals(hwcodec)) return NVENCHevcEncoderKey;
            if (AV1NVencExtEncoderKey_HwCodec.Equals(hwcodec)) return AV1NVencExtEncoderKey;
            if (AV1QuickSync2ExtEncoderKey_HwCodec.Equals(hwcodec)) return AV1QuickSync2ExtEncoderKey;
            if (QuickSync2ExtEncoderKey_HwCodec.Equals(hwcodec)) return QuickSync2ExtEncoderKey;
            if (QuickSyncHevcEncoderKey_HwCodec.Equals(hwcodec)) return QuickSyncHevcEncoderKey;
            return null;
        }

        /// <summary>
        /// Converts a channel definition to an xml document
        /// </summary>
        public XmlDocument ToXmlDocument() {
            // The method mutates the channel while building: CBR, rtmp_maxlat, rtmp_h264opt,
            // RecordingFileType, CodecCommands, ResizeEx, File, AudioFormat and ExtraPropsXml may
            // all change. Calling it twice can therefore give a different second result.
            var xd = new XmlDocument();
            // Template with one empty video node and one audio node. The first video node carries
            // the main encoder settings, and extra Videos are added next to it.
            xd.LoadXml("<channel><configuration><video codec=\"\" framerate=\"\" /><audio bitrate=\"\" /></configuration></channel>"); // default
            var xnChannel = xd.SelectSingleNode("channel");
            Utils.SetAttribute(xd, xnChannel, "pluginVersion", PluginVersion);
            Utils.SetAttribute(xd, xnChannel, "serviceName", ServiceName);
            Utils.SetAttribute(xd, xnChannel, "name", Name.Trim());
            // displayName falls back to the trimmed Name when DisplayName is empty, so the
            // attribute is never blank while Name is set.
            Utils.SetAttribute(xd, xnChannel, "displayName", !String.IsNullOrEmpty(DisplayName) ? DisplayName.Trim() : Name.Trim());
            Utils.SetAttribute(xd, xnChannel, "description", Description);
            Utils.SetAttribute(xd, xnChannel, "rtmpUrl", RtmpUrl);
            Utils.SetAttribute(xd, xnChannel, "serviceType", ServiceType);
            Utils.SetAttribute(xd, xnChannel, "serverUrl", ServerUrl);
            if (!String.IsNullOrEmpty(PreferredRtmpUrl)) Utils.SetAttribute(xd, xnChannel, "preferredRtmpUrl", PreferredRtmpUrl);
            Utils.SetAttribute(xd, xnChannel, "streamName", StreamName);
            Utils.SetAttribute(xd, xnChannel, "link", Link);
            Utils.SetAttribute(xd, xnChannel, "username", Username);
            Utils.SetAttribute(xd, xnChannel, "password", Password);
            Utils.SetAttribute(xd, xnChannel, "channel", String.IsNullOrEmpty(StreamChannel) ? "" : StreamChannel.Trim());

            // CBR is normalised on the object itself, not just for the XML, so after this call an
            // empty CBR reads back as "0".
            if (CBR == null || CBR == "") CBR = "0";

            // Either CBR "2" or an explicit nal-hrd:cbr in CodecCommands (any case) turns on
            // rtmp_maxlat "0" and rtmp_h264opt. In every other case both entries are set to null,
            // which GetExtraConfig leaves out.
            if (CBR == "2" || (!String.IsNullOrEmpty(CodecCommands) && Regex.IsMatch(CodecCommands, @"nal-hrd:cbr", RegexOptions.IgnoreCase))) {
                SetRtmpConfig("rtmp_maxlat", "0");

                if (rtmp_h264opt >= 0) SetRtmpConfig("rtmp_h264opt", rtmp_h264opt.ToString());
                else SetRtmpConfig("rtmp_h264opt", null);

            } else {
                SetRtmpConfig("rtmp_maxlat", null);
                SetRtmpConfig("rtmp_h264opt", null);
            }

            // This runs after the rtmp_maxlat and rtmp_h264opt updates above, so the extraConfig
            // attribute reflects them.
            if (ExtraConfig.Count > 0) Utils.SetAttribute(xd, xnChannel, "extraConfig", GetExtraConfig(false));

            if (!String.IsNullOrEmpty(Directory)) Utils.SetAttribute(xd, xnChannel, "directory", Directory);

            var arrVideos = xnChannel.SelectNodes("configuration/video");
            var xnVideo = arrVideos.Item(0);
            var sbVCodec = new StringBuilder();

            Single flt;
            // Framerate is parsed as an integer only. A decimal such as "29.97" leaves flt at 0,
            // and every later 10000000f / flt then yields infinity and skips the GOP settings.
            Single.TryParse(Framerate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out flt);
            Single flt2;
            // ServiceName is compared with "LocalRecording", ignoring case. The result isEB
            // selects the recording-specific rules in the AV1 QuickSync and NVENC branches, and it
            // is passed to each extra Video as isLR.
            Boolean isEB = ServiceName.Equals("LocalRecording", StringComparison.InvariantCultureIgnoreCase);
            // Only the NVENC AV1 key sets isAv1. It forces MP4 recording and multi-pass rewriting
            // in the NVENC branch.
            Boolean isAv1 = Regex.IsMatch(VCodec, AV1NVencExtEncoderKey);

            // With no custom command string, the codec string is generated from the properties in
            // one of the branches below. Otherwise the custom string is used verbatim after the
            // encoder name.
            if (String.IsNullOrEmpty(CodecCommandsCustom)) {
                // Strips parameters that belong to other encoders. ex:name is removed unless
                // VCodec is the AVerMedia key, and ex:ADAPTERID is removed unless VCodec matches
                // one of the listed hardware keys.
                cleanupCodecCommands("name", AVerMediaHwEncoderKey);
                cleanupCodecCommands("ADAPTERID", String.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}",
                    NVENCExtEncoderKey, NVENCHevcEncoderKey, QuickSyncExtEncoderKey, QuickSync2ExtEncoderKey, QuickSyncHevcEncoderKey,
                    AV1QuickSync2ExtEncoderKey, AV1NVencExtEncoderKey, VideoCodecEngine2ExtEncoderKey, VCEHevcEncoderKey, AV1AMDExtEncoderKey));

                // AVerMedia branch. It appends the encoder key, any ex:name parameter from
                // CodecCommands, the fps as 10000000/Framerate and a GOP size. The other branches
                // append CodecCommands at the end, but this one does not.
                if (Regex.IsMatch(VCodec, AVerMediaHwEncoderKey)) { //AVERECSDK issue: Floating point exception
                    sbVCodec.Append(AVerMediaHwEncoderKey);

                    // Keeps only the first "&ex:name:..." run. The pattern needs a leading '&', so
                    // a name at the very start of CodecCommands is not picked up.
                    var rx = new Regex(@"(&ex:name:[^&]+)", RegexOptions.IgnoreCase);
                    var name = rx.Match(CodecCommands).Value;
                    if (!String.IsNullOrEmpty(name)) sbVCodec.Append(name);

                    if (!String.IsNullOrEmpty(Framerate))
                        sbVCodec.Append("&ex:fps:10000000/" + Framerate);

                    // When gopsec parses to a positive number, g is 10000000 / Framerate times
                    // gopsec. For example, Framerate "333333" gives about 30, and gopsec 2 gives
                    // g:60. An empty or non-positive gopsec gives g:300.
                    if (Utils.IsGopSupported) {
                        if (!Single.TryParse(GetRtmpConfig("gopsec"), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) flt2 = 0;
                        if (flt2 > 0) {
                            var len = 10000000f / flt;
                            if (!Single.IsInfinity(len)) sbVCodec.AppendFormat("&g:{0}", Math.Round(len * flt2));
                        } else {
                            sbVCodec.AppendFormat("&g:{0}", "300");
                        }
                    }

                    // MaxBitrate is assumed to end in "k". "2500k" becomes "2500000" here, and a
                    // null MaxBitrate reaches Regex.Replace unguarded.
                    Utils.SetAttribute(xd, xnVideo, "bitrate", Regex.Replace(MaxBitrate, "k", "000", RegexOptions.IgnoreCase));

                } else if (Regex.IsMatch(VCodec, AV1QuickSync2ExtEncoderKey)) {
                    // AV1 QuickSync branch. For local recording the file type is forced to MP4
                    // before anything else is built.
                    if (isEB) RecordingFileType = Channel.RecordingFileTypes.Mp4; //Mp4 recording only
                    sbVCodec.Append(VCodec);
                    String maxBitrateKbps = null;
                    // Removes every 'k' regardless of case, turning "6000k" into "6000" kbps. The
                    // later AV1, QuickSync and VCE branches use the same conversion.
                    if (!String.IsNullOrEmpty(MaxBitrate)) maxBitrateKbps = Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase);

                    // GopPicSize is 10000000 / Framerate times KeyInt, rounded. For example,
                    // Framerate "333333" and KeyInt "2" give 60. An unparsable KeyInt or a zero
                    // Framerate adds nothing.
                    if (!String.IsNullOrEmpty(KeyInt)) {
                        if (Single.TryParse(KeyInt, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) {
                            var len = 10000000f / flt;
                            if (!Single.IsInfinity(len)) {
                                sbVCodec.AppendFormat("&ex:GopPicSize:{0}", Math.Round(len * flt2));
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(Framerate))
                        sbVCodec.Append("&ex:fps:10000000/" + Framerate);
                    sbVCodec.Append("&ex:inmemory:1");

                    // Streaming path. It sets bitrate, buffer size and initial delay in KB, where
                    // kbps divided by 8 gives KB.
                    if (!isEB) {
                        if (!String.IsNullOrEmpty(maxBitrateKbps)) sbVCodec.Append("&ex:bitrate:" + maxBitrateKbps);
                        if (!String.IsNullOrEmpty(BufferSize)) {
                            var bufSize = Regex.Replace(BufferSize, "k", "", RegexOptions.IgnoreCase);
                            Int32 size = 0;
                            decimal d;
                            // "5000k" becomes 5000 and then 625, because kbps / 8 gives KB. The
                            // cast truncates any fraction, and an unparsable value leaves 0 and
                            // still appends the parameter.
                            if (decimal.TryParse(bufSize, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out d)) size = (Int32)(d / 8);
                            sbVCodec.Append("&ex:BufferSizeInKB:" + size);
                        }
                        Int32 delay = 0;
                        decimal d1;
                        // The initial delay is MaxBitrate / 8. For example, 6000 kbps gives 750.
                        // When MaxBitrate is empty, TryParse fails on null and 0 is appended.
                        if (decimal.TryParse(maxBitrateKbps, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out d1)) delay = (Int32)(d1 / 8);
                        sbVCodec.Append("&ex:InitialDelayInKB:" + delay);
                    } else {
                        if (!String.IsNullOrEmpty(KeyInt))
                            sbVCodec.Append("&ex:MBBRC:16");
                        // Local recording path. Parameters are only added when CBR is not "0", and
                        // Quality is only used there, although its getter returns "" for any CBR
                        // other than "0".
                        if (!CBR.Equals("0")) {
                            sbVCodec.Append("&ex:rc_method:14"); //VBR
                            if (!String.IsNullOrEmpty(maxBitrateKbps)) {
                                Int32 delay = 0;
                                decimal tempBitrate;
                                // The delay here is nine tenths of the bitrate. For example, 6000
                                // kbps gives 5400.
                                if (decimal.TryParse(maxBitrateKbps, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempBitrate)) delay = (Int32)(tempBitrate / 10m * 9m);
                                sbVCodec.Append("&ex:InitialDelayInKB:" + delay);
                                sbVCodec.Append("&ex:TargetKbps:" + maxBitrateKbps);
                                sbVCodec.Append("&ex:MaxKbps:" + maxBitrateKbps);
                                sbVCodec.Append("&ex:BufferSizeInKB:" + maxBitrateKbps); //reference to eb-plugin
                            }
                            if (!String.IsNullOrEmpty(Quality)) sbVCodec.Append("&ex:QVBRQuality:" + Quality);
                        }
                    }

                    // User CodecCommands are appended after the generated parameters, and the raw
                    // commands are also kept in their own codecCommands attribute.
                    if (!String.IsNullOrEmpty(CodecCommands))
                        sbVCodec.Append("&" + CodecCommands);
                    Utils.SetAttribute(xd, xnVideo, "codecCommands", CodecCommands);

                } else if (Regex.IsMatch(VCodec, QuickSyncExtEncoderKey + "|" + QuickSync2ExtEncoderKey + "|" + QuickSyncHevcEncoderKey)) {
                    sbVCodec.Append(VCodec);
                    // QuickSync branch, shared by H.264 (both keys) and HEVC. isHevc selects
                    // profile "1" instead of "100".
                    var isHevc = Regex.IsMatch(VCodec, QuickSyncHevcEncoderKey);

                    String maxBitrateKbps = null;
                    if (!String.IsNullOrEmpty(MaxBitrate)) maxBitrateKbps = Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase);
                    // With CBR "0", MaxBitrate becomes the maxkbps cap and Quality, taken as kbps,
                    // becomes the target. Otherwise MaxBitrate is the target twice: once in kbps
                    // and once in bits per second through b.
                    if (CBR.Equals("0")) {
                        if (!String.IsNullOrEmpty(maxBitrateKbps)) {
                            sbVCodec.Append("&ex:maxkbps:" + maxBitrateKbps);
                        }
                        if (!String.IsNullOrEmpty(Quality)) sbVCodec.Append("&ex:bitrate:" + Quality);

                    } else {
                        if (!String.IsNullOrEmpty(maxBitrateKbps))
                            sbVCodec.Append("&ex:bitrate:" + maxBitrateKbps);
                        if (!String.IsNullOrEmpty(maxBitrateKbps))
                            sbVCodec.Append("&b:" + maxBitrateKbps + "000");
                    }

                    // GOP size comes from Framerate and KeyInt exactly as in the AV1 QuickSync
                    // branch.
                    if (!String.IsNullOrEmpty(KeyInt)) {
                        if (Single.TryParse(KeyInt, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) {
                            var len = 10000000f / flt;
                            if (!Single.IsInfinity(len))
                                sbVCodec.AppendFormat("&ex:GopPicSize:{0}", Math.Round(len * flt2));
                        }
                    }
                    // Buffer size in KB is kbps / 8. For example, "5000k" gives 625.
                    if (!String.IsNullOrEmpty(BufferSize)) {
                        var bufSize = Regex.Replace(BufferSize, "k", "", RegexOptions.IgnoreCase);
                        Int32 size = 0;
                        decimal d;
                        if (decimal.TryParse(bufSize, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out d)) size = (Int32)(d / 8);
                        sbVCodec.Append("&ex:BufferSizeInKB:" + size);
                    }

                    sbVCodec.Append("&ex:profile:" + (!isHevc ? QuickSyncExProfileDefault : "1")); //High : Main
                    // GopRefDist is 1 for WHIP and 4 otherwise.
                    sbVCodec.Append(string.Format("&ex:GopRefDist:{0}", IsWhipServiceTypeNow ? "1" : "4"));
                    sbVCodec.Append("&ex:BRefType:2");
                    sbVCodec.Append("&ex:MBBRC:32");
                    // The initial delay is kbps / 8, and it becomes 0 when MaxBitrate is empty or
                    // unparsable.
                    Int32 delay = 0;
                    decimal d1;
                    if (decimal.TryParse(maxBitrateKbps, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out d1)) delay = (Int32)(d1 / 8);
                    sbVCodec.Append("&ex:InitialDelayInKB:" + delay);

                    if (!String.IsNullOrEmpty(CodecCommands))
                        sbVCodec.Append("&" + CodecCommands);
                    Utils.SetAttribute(xd, xnVideo, "codecCommands", CodecCommands);

                } else if (Regex.IsMatch(VCodec, VideoCodecEngineExtEncoderKey + "|" + VideoCodecEngine2ExtEncoderKey + "|" + VCEHevcEncoderKey + "|" + AV1AMDExtEncoderKey)) {
                    sbVCodec.Append(VCodec);
                    // AMD branch, covering VCE H.264 (both keys), HEVC and AV1. The newer AMD keys
                    // use parameter names with a stream-type prefix ("", "Hevc" or "Av1"), while
                    // the first VCE key uses the encRateControl* names.
                    var isVCE2 = Regex.IsMatch(VCodec, VideoCodecEngine2ExtEncoderKey);
                    var isVCEHevc = Regex.IsMatch(VCodec, VCEHevcEncoderKey);
                    var isVCEAv1 = Regex.IsMatch(VCodec, AV1AMDExtEncoderKey);
                    // streamType prefixes parameter names, e.g. HevcTargetBitrate or Av1GOPSize.
                    // The VCE2 H.264 key uses an empty prefix, giving TargetBitrate.
                    var streamType = isVCEAv1 ? "Av1" : isVCEHevc ? "Hevc" : "";

                    // The frame rate is written as a ratio over 1. For example, Framerate "333333"
                    // gives 10000000/333333, about 30, so ex:HevcFrameRate:30,1. It is skipped
                    // when Framerate did not parse.
                    if (flt > 0)
                        sbVCodec.AppendFormat("&ex:{0}:{1},1", (isVCEAv1 || isVCE2 || isVCEHevc) ? String.Format("{0}FrameRate", streamType) : "encRateControlFrameRateNumerator", Convert.ToInt32(Math.Round(10000000f / flt, 0)));

                    String maxBitrateKbps = null;
                    if (!String.IsNullOrEmpty(MaxBitrate)) maxBitrateKbps = Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase);
                    if (CBR.Equals("0")) {
                        if (!String.IsNullOrEmpty(maxBitrateKbps))
                            sbVCodec.AppendFormat("&ex:{0}:{1}", (isVCEAv1 || isVCE2 || isVCEHevc) ? String.Format("{0}PeakBitrate", streamType) : "encRateControlPeakBitRate", maxBitrateKbps);
                        // Quality is taken as kbps here and turned into bits per second by
                        // appending "000". For example, "4000" becomes 4000000.
                        if (!String.IsNullOrEmpty(Quality)) sbVCodec.AppendFormat("&ex:{0}:{1}", (isVCEAv1 || isVCE2 || isVCEHevc) ? String.Format("{0}TargetBitrate", streamType) : "encRateControlTargetBitRate", Quality + "000");

                    } else {
                        // CBR path. MaxBitrate, converted to bits per second, becomes the target,
                        // and each AMD variant gets its own rate control method value and filler
                        // flag name.
                        if (!String.IsNullOrEmpty(maxBitrateKbps))
                            sbVCodec.AppendFormat("&ex:{0}:{1}", (isVCEAv1 || isVCE2 || isVCEHevc) ? String.Format("{0}TargetBitrate", streamType) : "encRateControlTargetBitRate", maxBitrateKbps + "000");
                        if (!String.IsNullOrEmpty(maxBitrateKbps))
                            sbVCodec.Append("&b:" + maxBitrateKbps + "000"); //required for rtmp playout check
                        if (isVCEAv1) {
                            sbVCodec.Append(string.Format("&ex:{0}RateControlMethod:3&ex:{0}FillerData:1", streamType));
                        } else if (isVCEHevc) {
                            sbVCodec.Append(string.Format("&ex:{0}RateControlMethod:3&ex:{0}FillerDataEnable:1", streamType));
                        } else if (isVCE2) {
                            sbVCodec.Append(string.Format("&ex:{0}RateControlMethod:1&ex:{0}FillerDataEnable:1", streamType));
                        } else {
                            sbVCodec.Append("&ex:encRateControlMethod:3"); //CBR
                        }
                    }

                    // The IDR or GOP length is frames per second times KeyInt. Both a KeyInt that
                    // fails to parse and an empty KeyInt fall back to 30.
                    if (!String.IsNullOrEmpty(KeyInt)) {
                        if (Single.TryParse(KeyInt, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) {
                            var len = 10000000f / flt;
                            if (!Single.IsInfinity(len)) {
                                var length = Math.Round(len * flt2);
                                if (isVCEAv1 || isVCEHevc) sbVCodec.AppendFormat("&ex:{0}:{1}", String.Format("{0}GOPSize", streamType), length);
                                else if (isVCE2) sbVCodec.AppendFormat("&ex:{0}:{1}", "IDRPeriod", length);
                                else {
                                    // The first VCE key takes the same length for both the IDR
                                    // period and the I-picture period.
                                    sbVCodec.AppendFormat("&ex:{0}:{1}", "encIDRPeriod", length);
                                    sbVCodec.AppendFormat("&ex:encIPicPeriod:{0}", length);
                                }
                            }
                        } else {
                            sbVCodec.AppendFormat("&ex:{0}:30", (isVCEAv1 || isVCEHevc) ? String.Format("{0}GOPSize", streamType) : isVCE2 ? "IDRPeriod" : "encIDRPeriod");
                        }
                    } else {
                        sbVCodec.AppendFormat("&ex:{0}:30", (isVCEAv1 || isVCEHevc) ? String.Format("{0}GOPSize", streamType) : isVCE2 ? "IDRPeriod" : "encIDRPeriod");
                    }
                    if (!String.IsNullOrEmpty(BufferSize)) {
                        // The VBV buffer is converted from kbps to bits per second by replacing
                        // the k and appending "000". For example, "5000k" becomes 5000000.
                        sbVCodec.AppendFormat("&ex:{0}:{1}", (isVCEAv1 || isVCE2 || isVCEHevc) ? String.Format("{0}VBVBufferSize", streamType) : "encVBVBufferSize", Regex.Replace(BufferSize, "k", "", RegexOptions.IgnoreCase) + "000");
                    }

                    // The H.264 keys get profile 77 (Main) and HEVC and AV1 get "1". The key name
                    // for VCE2 becomes "ex:Profile" through the empty prefix.
                    sbVCodec.AppendFormat("&ex:{0}:{1}", (isVCE2 || isVCEHevc || isVCEAv1) ? String.Format("{0}Profile", streamType) : "profile", (!isVCEHevc && !isVCEAv1) ? VideoCodecEngineExProfileDefault : "1");
                    // The AV1 name has no "Enable" suffix. For example, HEVC gives
                    // ex:HevcHighMotionQualityBoostEnable:1 and AV1 gives
                    // ex:Av1HighMotionQualityBoost:1.
                    sbVCodec.AppendFormat("&ex:{1}HighMotionQualityBoost{2}:{0}", BriviRa.Quamelix.AddinFramework.Classes.StaticClass.VceHmqBoostEnable ? '1' : '0', streamType, isVCEAv1 ? "" : "Enable");

                    // B-frame settings are written for VCE2 H.264 only when the capabilities
                    // report support. BFrames is truncated to an integer for both the count and
                    // the pattern.
                    if (isVCE2 && CodecCaps.SupportBFrames == 1) {
                        sbVCodec.AppendFormat("&ex:MaxConsecutiveBPictures:{0}&ex:BPicturesPattern:{0}", (Int32)BFrames);
                        if (BFrames > 0M) {
                            sbVCodec.AppendFormat("&ex:AdaptiveMiniGOP:1");
                        }
                    }

                    if (!String.IsNullOrEmpty(CodecCommands))
                        sbVCodec.Append("&" + CodecCommands);
                    Utils.SetAttribute(xd, xnVideo, "codecCommands", CodecCommands);

                } else if (Regex.IsMatch(VCodec, NVENCExtEncoderKey + "|" + AV1NVencExtEncoderKey + "|" + NVENCHevcEncoderKey)) {
                    // NVENC branch. VCodec may already carry parameters, so it is split into the
                    // encoder name and a parameter dictionary, and the settings below overwrite
                    // entries in that dictionary.
                    Dictionary<string, string> existingParameters = Utils.ParseEncoderParams(VCodec, out string encoderName);

                    sbVCodec.Append(encoderName);

                    // An NVENC AV1 local recording is forced to MP4.
                    if (isAv1 && isEB) RecordingFileType = Channel.RecordingFileTypes.Mp4; //AV1 - Mp4 recording only
                    // Outside local recording, each preset overwrites ex:preset, so the last one
                    // in NVENCPresets wins. The nvencPresets attribute keeps all of them, each
                    // prefixed with '&'.
                    if (!isEB) {
                        var presetBuilder = new StringBuilder();
                        if (NVENCPresets != null && NVENCPresets.Length > 0)
                            foreach (var preset in NVENCPresets) {
                                existingParameters["ex:preset"] = preset;
                                presetBuilder.Append("&" + preset);
                            }
                        Utils.SetAttribute(xd, xnVideo, "nvencPresets", presetBuilder.ToString());
                    }

                    String maxBitrateKbps = null;
                    if (!String.IsNullOrEmpty(MaxBitrate)) maxBitrateKbps = Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase);

                    Int32 tempBitrate;
                    // averageBitRate is in bits per second. For example, "6000k" gives 6000, then
                    // 6000000. A zero, negative or non-integer value leaves any existing entry
                    // untouched.
                    if (Int32.TryParse(maxBitrateKbps, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out tempBitrate) && tempBitrate > 0) {
                        existingParameters["ex:averageBitRate"] = (tempBitrate * 1000).ToString(NumberFormatInfo.InvariantInfo);
                    }

                    // With CBR "0", maxBitRate holds the plain kbps figure. On the CBR path below,
                    // b, maxBitRate and averageBitRate are all set to the bits-per-second value.
                    if (CBR.Equals("0")) {
                        if (!String.IsNullOrEmpty(maxBitrateKbps))
                            existingParameters["ex:maxBitRate"] = maxBitrateKbps;
                        if (isEB == false)
                            existingParameters[exRateControlMode] = TwoPass ? "32" : "1";
                    } else {
                        if (!String.IsNullOrEmpty(maxBitrateKbps)) {
                            // This reads ex:averageBitRate, which only exists if it was set above
                            // or came in with VCodec. A MaxBitrate that is not a positive integer
                            // can leave the key missing, and the indexer then throws.
                            existingParameters["b"] = existingParameters["ex:maxBitRate"] = existingParameters["ex:averageBitRate"];
                        }
                        // The rate control mode is forced on the CBR path even for local
                        // recording, while the VBR path above sets it only when not recording.
                        existingParameters[exRateControlMode] = TwoPass ? "16" : "2";

                        if (CBR == "2") existingParameters["ex:enableFillerDataInsertion"] = "1";
                    }

                    // Applies when the SDK 12 presets are available, or for AV1, outside local
                    // recording. The two-pass modes 32 and 16 are rewritten to their single-pass
                    // counterparts 1 and 2, and ex:multiPass:1 is added instead. This must run
                    // after the rate mode has been chosen.
                    if (isEB == false && (StaticClass.IsNVENCSDK12PresetAvail || isAv1)) {
                        if (existingParameters.TryGetValue(exRateControlMode, out var rcMode)) {
                            var isChg = false;
                            if (isChg = "32".Equals(rcMode)) existingParameters[exRateControlMode] = "1";
                            else if (isChg = "16".Equals(rcMode)) existingParameters[exRateControlMode] = "2";
                            if (isChg) existingParameters["ex:multiPass"] = "1";
                        }
                    }
                    Utils.SetAttribute(xd, xnVideo, "twoPass", TwoPass ? "1" : "0");

                    if (isEB == false) {
                        // ex:frameIntervalP is the B-frame count plus one, clamped to the
                        // capability. For example, BFrames 3 with MaxBFrames 2 gives 3, and with
                        // no MaxBFrames it gives 4.
                        if (CodecCaps.MaxBFrames.HasValue)
                            existingParameters["ex:frameIntervalP"] = (Math.Min(CodecCaps.MaxBFrames.Value, BFrames) + 1).ToString();
                        else
                            existingParameters["ex:frameIntervalP"] = (BFrames + 1).ToString();

                        Utils.SetAttribute(xd, xnVideo, "bFrames", BFrames.ToString());

                        // Lookahead entries are removed when lookahead is off or unsupported, so
                        // none inherited from VCodec survive. The XML attribute reports the
                        // effective value, not the requested one.
                        if (LookAhead && CodecCaps.SupportLookahead == 1) {
                            existingParameters["ex:enableLookahead"] = "1";
                            existingParameters["ex:lookaheadDepth"] = StaticClass.NvencParamLookaheadDepth;
                        } else {
                            var removed = existingParameters.Remove("ex:enableLookahead");
                            removed = existingParameters.Remove("ex:lookaheadDepth");
                        }
                        Utils.SetAttribute(xd, xnVideo, "lookAhead", (LookAhead && CodecCaps.SupportLookahead == 1) ? "1" : "0");
                        // Spatial AQ is only ever added, never removed, so an enableAQ entry
                        // already in VCodec stays even when SpatialAQ is false.
                        if (SpatialAQ) existingParameters["ex:enableAQ"] = "1";
                        Utils.SetAttribute(xd, xnVideo, "spatialAQ", SpatialAQ ? "1" : "0");
                        if (TemporalAQ && CodecCaps.SupportTemporalAQ == 1) existingParameters["ex:enableTemporalAQ"] = "1";
                        Utils.SetAttribute(xd, xnVideo, "temporalAQ", (TemporalAQ && CodecCaps.SupportTemporalAQ == 1) ? "1" : "0");
                    } else {
                        // In local recording, B-frames are not generated. An existing
                        // frameIntervalP, in the parameters or in CodecCommands, is only capped at
                        // MaxBFrames + 1.
                        if (CodecCaps.MaxBFrames.HasValue) {
                            if (existingParameters.ContainsKey("ex:frameIntervalP")) {
                                Int32 temp = 0;
                                if (Int32.TryParse(existingParameters["ex:frameIntervalP"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out temp)) {
                                    if (temp > CodecCaps.MaxBFrames.Value + 1) existingParameters["ex:frameIntervalP"] = (CodecCaps.MaxBFrames.Value + 1).ToString();
                                }
                            }
                            if (!String.IsNullOrEmpty(CodecCommands)) {
                                var bframeRx = new Regex(String.Format("(&?ex:{0}):([^&]+)", "frameIntervalP"), RegexOptions.IgnoreCase);
                                var match = bframeRx.Match(CodecCommands ?? "");
                                if (match.Groups.Count >= 3 && !String.IsNullOrEmpty(match.Groups[1].Value) && !String.IsNullOrEmpty(match.Groups[2].Value)) {
                                    Int32 value = 0;
                                    if (Int32.TryParse(match.Groups[2].Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out value)) {
                                        // The replacement keeps group 1, the optional '&' and the
                                        // key, and swaps in the cap. For example,
                                        // "&ex:frameIntervalP:5" with MaxBFrames 2 becomes
                                        // "&ex:frameIntervalP:3". Only the first match is checked,
                                        // though Replace rewrites every match.
                                        if (value > CodecCaps.MaxBFrames.Value + 1) CodecCommands = bframeRx.Replace(CodecCommands, String.Format("${{1}}:{0}", CodecCaps.MaxBFrames.Value + 1));
                                    }
                                }
                            }
                        }
                    }

                    // gopLength and idrPeriod are set to the same value. Local recording always
                    // uses 250, even without a KeyInt. Otherwise the value is 10000000 / Framerate
                    // times KeyInt, e.g. 333333 and 2 give 60.
                    if (!String.IsNullOrEmpty(KeyInt) && Single.TryParse(KeyInt, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) {
                        var len = 10000000f / flt;
                        if (!Single.IsInfinity(len)) {
                            var length = isEB ? 250 : Math.Round(len * flt2);
                            existingParameters["ex:gopLength"] = length.ToString(NumberFormatInfo.InvariantInfo);
                            existingParameters["ex:idrPeriod"] = length.ToString(NumberFormatInfo.InvariantInfo);
                        }
                    } else if (isEB == true) {
                        existingParameters["ex:gopLength"] = "250";
                        existingParameters["ex:idrPeriod"] = "250";
                    }
                    // The VBV buffer in bits per second is the kbps figure followed by "000".
                    if (!String.IsNullOrEmpty(BufferSize)) {
                        string vbvBufferSize = Regex.Replace(BufferSize, "k", "", RegexOptions.IgnoreCase) + "000";
                        existingParameters["ex:vbvBufferSize"] = vbvBufferSize;
                    }
                    // Profile 100 (High) is only added when neither VCodec nor the branch already
                    // set ex:profile.
                    if (existingParameters.ContainsKey("ex:profile") == false) existingParameters["ex:profile"] = NVENCExProfileDefault;

                    // The parameter dictionary is flattened with '&' between entries and ':'
                    // inside each entry, then appended after the encoder name.
                    sbVCodec.Append("&" + existingParameters.ToString("&", ":"));

                    if (!String.IsNullOrEmpty(CodecCommands))
                        sbVCodec.Append("&" + CodecCommands);
                    Utils.SetAttribute(xd, xnVideo, "codecCommands", CodecCommands);

                } else {
                    // Fallback branch for x264 and any VCodec not matched above. Options are built
                    // from Preset, X264Presets, Quality, buffer, bitrate and keyint.
                    sbVCodec.Append(VCodec);

                    if (!String.IsNullOrEmpty(Preset)) {
                        // Preset may hold several names joined by '+' or '&'. Each becomes its own
                        // pre: parameter, e.g. "fast+zerolatency" gives &pre:fast&pre:zerolatency.
                        var presets = Preset.Split(new[] { '+', '&' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var preset in presets) {
                            sbVCodec.Append("&pre:" + preset);
                        }
                    }

                    var x264Builder = new StringBuilder();
                    // Every X264Presets entry is appended as ex:preset, so there can be several.
                    // The x264Presets attribute records them with '&' separators.
                    if (X264Presets != null && X264Presets.Length > 0)
                        foreach (var x264Preset in X264Presets) {
                            sbVCodec.Append("&ex:preset:" + x264Preset);
                            x264Builder.Append("&" + x264Preset);
                        }
                    Utils.SetAttribute(xd, xnVideo, "x264Presets", x264Builder.ToString());

                    // crf is only written when CBR is "0", because the Quality getter returns ""
                    // otherwise.
                    if (!String.IsNullOrEmpty(Quality)) { //contextual to CBR
                        sbVCodec.Append("&ex:crf:" + Quality);
                    }
                    Utils.SetAttribute(xd, xnVideo, "quality", Quality);

                    // vbv-maxrate comes from MaxBitrate, which is used unguarded and assumed to be
                    // set whenever BufferSize is set.
                    if (!String.IsNullOrEmpty(BufferSize)) {
                        sbVCodec.Append("&ex:vbv-bufsize:" + Regex.Replace(BufferSize, "k", "", RegexOptions.IgnoreCase));
                        sbVCodec.Append("&ex:vbv-maxrate:" + Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase));
                    }

                    // For CBR "1" or "2", the bitrate is written both in kbps and, through b, in
                    // bits per second, and scene-cut detection is turned off.
                    if (CBR == "1" || CBR == "2") {
                        sbVCodec.Append("&ex:bitrate:" + Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase));
                        sbVCodec.Append("&b:" + Regex.Replace(MaxBitrate, "k", "000", RegexOptions.IgnoreCase)); // required for rtmp playout check
                        sbVCodec.Append("&ex:scenecut:0");
                    }

                    if (CBR == "2") sbVCodec.Append("&ex:filler:1");

                    // keyint is 10000000 / Framerate times KeyInt, rounded. For example, 333333
                    // and 2 give 60.
                    if (!String.IsNullOrEmpty(KeyInt)) {
                        if (Single.TryParse(KeyInt, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) {
                            var len = 10000000f / flt;
                            if (!Single.IsInfinity(len)) {
                                sbVCodec.AppendFormat("&ex:keyint:{0}", Math.Round(len * flt2));
                            }
                        }
                    }

                    // B-frames are disabled for WHIP targets.
                    if (IsWhipServiceTypeNow)
                        sbVCodec.AppendFormat("&ex:bframes:0");

                    if (!String.IsNullOrEmpty(CodecCommands))
                        sbVCodec.Append("&" + CodecCommands);
                    Utils.SetAttribute(xd, xnVideo, "codecCommands", CodecCommands);
                }
            } else {
                // Only the encoder name is kept from VCodec. Its own parameters are dropped, and
                // the custom string supplies every option.
                Utils.ParseEncoderParams(VCodec, out string encoderName);

                sbVCodec.Append(encoderName);
                // CodecCommandsCustom is non-empty here, so indexing [0] cannot fail. A '&' is
                // inserted only when the custom string does not already start with one.
                if (CodecCommandsCustom[0] != '&') sbVCodec.Append("&");
                var vcBuilder = sbVCodec.Append(CodecCommandsCustom);
                Utils.SetAttribute(xd, xnVideo, "codecCommandsCustom", CodecCommandsCustom);
            }

            // The remaining video attributes are written from the properties as they stand after
            // the branch above, which may have changed RecordingFileType or CodecCommands.
            if (!String.IsNullOrEmpty(Frametime)) Utils.SetAttribute(xd, xnVideo, "frametime", Frametime);
            if (!String.IsNullOrEmpty(FrametimeMode)) Utils.SetAttribute(xd, xnVideo, "frametimemode", FrametimeMode);
            Utils.SetAttribute(xd, xnVideo, "cbr", CBR);
            Utils.SetAttribute(xd, xnVideo, "adaptivebr", AdaptiveBR ? "1" : "0");
            if (!String.IsNullOrEmpty(KeyInt)) Utils.SetAttribute(xd, xnVideo, "keyint", KeyInt);
            Utils.SetAttribute(xd, xnVideo, "bufferSize", BufferSize);
            Utils.SetAttribute(xd, xnVideo, "maxBitrate", MaxBitrate);
            if (!String.IsNullOrEmpty(BufferTime)) {
                Utils.SetAttribute(xd, xnVideo, "bufferTime", BufferTime);
            }
            Utils.SetAttribute(xd, xnVideo, "framerate", Framerate);
            Utils.SetAttribute(xd, xnVideo, "codec", sbVCodec.ToString());
            // Width and height are only written when a resolution override applies. In every other
            // case ResizeEx is reset to 0 on the object before being written.
            if (DontUseDefaultMixerResolution) {
                Utils.SetAttribute(xd, xnVideo, "width", VideoWidth.ToString());
                Utils.SetAttribute(xd, xnVideo, "height", VideoHeight.ToString());
            } else ResizeEx = 0;
            Utils.SetAttribute(xd, xnVideo, "resizeex", Convert.ToString(ResizeEx));
            if (!String.IsNullOrEmpty(AspectMode))
                Utils.SetAttribute(xd, xnVideo, "aspectmode", AspectMode);
            Utils.SetAttribute(xd, xnVideo, "dontUseDefaultMixerResolution", DontUseDefaultMixerResolution ? "1" : "0");
            Utils.SetAttribute(xd, xnVideo, "dontUseDefaultMixerFPS", DontUseDefaultMixerFPS ? "1" : "0");
            if (VideoNoise) Utils.SetAttribute(xd, xnVideo, "noise", "1");

            // Re-syncs five attributes to the current property values. Branches that never wrote
            // them, such as x264 or AMD, still get them, and stale values are overwritten. Boolean
            // properties become "1" or "0", and BFrames uses its string form.
            foreach (var keyValuePair in new Dictionary<string, string> {
                { "LookAhead", "lookAhead"},
                { "SpatialAQ", "spatialAQ"},
                { "TemporalAQ", "temporalAQ"},
                { "TwoPass", "twoPass"},
                { "BFrames", "bFrames"}
            }) {
                // Reads the attribute value already on the main video node so that only attributes
                // that differ are rewritten.
                var attValue = Utils.GetXmlValueDef(xnVideo, keyValuePair.Value, "");
                string propValue;
                var property = GetType().GetProperty(keyValuePair.Key);
                var propType = property.PropertyType;
                if (propType == typeof(Boolean)) {
                    propValue = (Boolean)property.GetValue(this) ? "1" : "0";
                } else {
                    propValue = Convert.ToString(property.GetValue(this));
                }
                if (attValue != propValue) Utils.SetAttribute(xd, xnVideo, keyValuePair.Value, propValue);
            }

            // Without extra Videos, any nodes beyond the first are blanked. With extra Videos,
            // each one is serialized against the main video node, which supplies inherited codec
            // parameters, and the result is appended beside it.
            if (Videos == null || Videos.Count == 0) {
                for (Int32 i = 1; i < arrVideos.Count; ++i) {
                    arrVideos.Item(i).Value = null;
                }
            } else {
                var xnMain = xnVideo.ParentNode;
                foreach (var video in Videos) {
                    var newNode = xnMain.AppendChild(video.ToXmlNode(xnVideo, isEB));
                }
            }

            // The audio codec string always gets the current ABitRate. For AAC and Opus it
            // replaces an empty b parameter, as GetAudioCodecStrWithBitrate shows.
            var xnAudio = xnChannel.SelectSingleNode("configuration/audio");
            var aCodecStr = GetAudioCodecStrWithBitrate(ACodec, ABitRate);
            Utils.SetAttribute(xd, xnAudio, "codec", aCodecStr);
            Utils.SetAttribute(xd, xnAudio, "bitrate", ABitRate);
            // multitrack becomes "0" when Multitrack is false. When true it is "2" if
            // MultitrackCopy is on and AudioMode is 1, and "1" otherwise. In AudioMode 1 the first
            // track is named "Mixed Audio".
            if (Multitrack != null) {
                Utils.SetAttribute(xd, xnAudio, "multitrack", (Multitrack.Value == false) ? "0" :
                    (!StaticClass.MultitrackCopy || StaticClass.AudioMode != 1) ? "1" : "2");
                if (Multitrack.Value && StaticClass.AudioMode == 1) Utils.SetAttribute(xd, xnAudio, "track1name", "Mixed Audio");
            }
            Utils.SetAttribute(xd, xnAudio, "addTracks", AddAudioTracks);

            if (RecordStream) Utils.SetAttribute(xd, xnChannel, "recordBroadcast", "1");
            // For render-device outputs with no File, File is filled from the stored device id or
            // class id. This mutation persists on the object.
            if (!String.IsNullOrEmpty(RecordingFileType)) {
                Utils.SetAttribute(xd, xnChannel, "filetype", RecordingFileType);
                if (String.IsNullOrEmpty(File)) {
                    if (RecordingFileType == RecordingFileTypes.RenderDev) File = GetRtmpConfig(RtmpConfig.RenderDevId);
                    else if (RecordingFileType == RecordingFileTypes.RenderClsId) File = GetRtmpConfig(RtmpConfig.RenderClsId);
                }
            }
            if (!String.IsNullOrEmpty(File)) Xml.SetAttribute(xd, xnChannel, "file", File);

            if (!String.IsNullOrEmpty(RebroadcastChannels))
                Utils.SetAttribute(xd, xnChannel, "rebroadcastChannels", RebroadcastChannels);

            if (Delay > 0) Utils.SetAttribute(xd, xnChannel, "delay", Delay.ToString());

            if (!String.IsNullOrEmpty(Token))
                Utils.SetAttribute(xd, xnChannel, "token", Token);

            // ExtraPropsXml may be a full document or only the children of <extra>. The first
            // parse tries it as is, the second wraps it in <extra>, and if both fail an empty
            // <extra/> is used.
            if (!String.IsNullOrEmpty(ExtraPropsXml)) {
                var extraNode = xd.CreateNode(XmlNodeType.Element, "extra", "");
                var innerXml = String.Empty;

                XmlDocument xd2 = new XmlDocument();
                try {
                    xd2.LoadXml(ExtraPropsXml);
                } catch {
                    try {
                        xd2.LoadXml(String.Format("<extra>{0}</extra>", ExtraPropsXml)); //in case caller just set the extra node children. wrap with extra node
                    } catch {
                        xd2.LoadXml("<extra/>");
                    }
                }
                // Picks which inner XML to copy. For example, "<extra><speex/></extra>" yields
                // "<speex/>", "<rtmp><extra><a/></extra></rtmp>" yields "<a/>", and a single
                // "<speex vbr='1'/>" is copied whole.
                if (xd2.FirstChild == null) innerXml = xd2.InnerXml; // either root node in string props XML
                else if (xd2.FirstChild.Name.Equals("extra", StringComparison.OrdinalIgnoreCase)) innerXml = xd2.FirstChild.InnerXml; //first node is extra...
                else if (xd2.FirstChild.FirstChild == null) innerXml = xd2.InnerXml; // or first node has no children
                else if (xd2.FirstChild.FirstChild.Name.Equals("extra", StringComparison.OrdinalIgnoreCase)) innerXml = xd2.FirstChild.FirstChild.InnerXml; // or first node is rtmp and extra node is rtmp's child...
                else innerXml = xd2.InnerXml; //first node is something else...

                extraNode.InnerXml = innerXml;
                xnChannel.AppendChild(extraNode);
            }

            // Speex forces both audio formats to 16000/1 on the object and in the XML. The codec
            // string is then rebuilt from the speex settings stored in ExtraPropsXml.
            if (aCodecStr.Contains("libspeexext")) {
                AudioFormat = "16000/1"; Utils.SetAttribute(xd, xnAudio, "format", AudioFormat);
                AudioFormat2 = "16000/1"; Utils.SetAttribute(xd, xnAudio, "format2", AudioFormat2);

                var spxBuilder = new StringBuilder(Utils.GetXmlValueDef(xnAudio, "codec", aCodecStr));

                decimal quality;
                bool vbr;
                string bitrate;
                int complexity;
                bool vad;
                bool dtx;
                bool hp;
                // GetSpeexParams returns built-in defaults when no speex node exists, and may
                // create ExtraPropsXml as a side effect.
                GetSpeexParams(out quality, out vbr, out bitrate, out complexity, out vad, out dtx, out hp);
                spxBuilder.AppendFormat("&vbr:{0}", vbr ? "1" : "0"); //vbr, q
                if (vbr) {
                    spxBuilder.AppendFormat("&vmrq:{0}", quality);
                    spxBuilder.AppendFormat("&vbrmax:{0}", ABitRate);
                    spxBuilder.AppendFormat("&abr:{0}", ABitRate);
                } else {
                    // Without VBR, only the integer part of the quality is written.
                    spxBuilder.AppendFormat("&q:{0}", (Int32)quality);
                }
                spxBuilder.AppendFormat("&complexity:{0}", complexity);
                spxBuilder.AppendFormat("&vad:{0}", vad ? "1" : "0"); //detection
                spxBuilder.AppendFormat("&dtx:{0}", dtx ? "1" : "0"); //discontinuous
                spxBuilder.AppendFormat("&hp:{0}", hp ? "1" : "0");

                Utils.SetAttribute(xd, xnAudio, "codec", spxBuilder.ToString());

            } else {
                // Leaving Speex empties a stored <speex> node's content but keeps the element, so
                // later reads fall back to defaults.
                ClearSpeexParams();
                if (!String.IsNullOrEmpty(AudioFormat)) {
                    Utils.SetAttribute(xd, xnAudio, "format", AudioFormat);
                    Utils.SetAttribute(xd, xnAudio, "format2", AudioFormat2);
                }
            }

            // HotkeyXml is inserted as raw inner XML of a new <hotkey> child.
            if (!String.IsNullOrEmpty(HotkeyXml)) {
                XmlNode newNode = xd.CreateNode(XmlNodeType.Element, "hotkey", "");
                newNode.InnerXml = HotkeyXml;
                xnChannel.AppendChild(newNode);
            }

            return xd;
        }

        /// <summary>
        /// A null or empty codec defaults to "libw7aac", and other codecs are lower-cased. For AAC
        /// or Opus, an empty "&amp;b:" is removed and the given bitrate appended. For example,
        /// "libw7aac&amp;b:" with "160000" gives "libw7aac&amp;b:160000".
        /// </summary>
        public static String GetAudioCodecStrWithBitrate(String codec, String bitrate) {
            codec = String.IsNullOrEmpty(codec) ? "libw7aac" : codec.ToLower();
            if (Regex.IsMatch(codec, "aac|libopus", RegexOptions.IgnoreCase)) {
                //Remove kv with empty value
                Regex bitrateReg = new Regex("&b:(?=[&])|&b:$");
                // The pattern only matches "&b:" followed directly by '&' or the end of the
                // string, so a b parameter that already has a value is left in place.
                codec = bitrateReg.Replace(codec, "");
                if (!String.IsNullOrEmpty(bitrate)) codec += "&b:" + bitrate;
            }
            return codec;
        }

        /// <summary>
        /// Shorthand that returns ToXmlDocument's outer XML, with all of that method's side
        /// effects.
        /// </summary>
        public String ToXml() {
            return ToXmlDocument().OuterXml;
        }

        /// <summary>
        /// Removes every "ex:&lt;paramKey&gt;:value" entry, with or without a leading '&amp;', from
        /// CodecCommands unless VCodec matches codecKey. For example, "a:1&amp;ex:name:X&amp;b:2"
        /// becomes "a:1&amp;b:2".
        /// </summary>
        private void cleanupCodecCommands(String paramKey, String codecKey) {
            if (!Regex.IsMatch(VCodec, codecKey) && !String.IsNullOrEmpty(CodecCommands)) {
                var avBitrateRx = new Regex(String.Format(@"(&?ex:{0}:[^&]+)", paramKey), RegexOptions.IgnoreCase);
                CodecCommands = avBitrateRx.Replace(CodecCommands, "");
            }
        }

        /// <summary>
        /// Empties the speex node's content so Speex settings do not carry over to another codec.
        /// Parse errors are only logged.
        /// </summary>
        private void ClearSpeexParams() {
            if (String.IsNullOrEmpty(this.ExtraPropsXml)) return;

            XmlDocument xd = new XmlDocument();
            try {
                xd.LoadXml(this.ExtraPropsXml);
                var node = xd.SelectSingleNode("extra/speex");
                // ExtraPropsXml may hold only the children of <extra>. In that case it is
                // re-parsed inside an <extra> wrapper before the second lookup.
                if (node == null) xd.LoadXml(String.Format("<extra>{0}</extra>", this.ExtraPropsXml));
                node = xd.SelectSingleNode("extra/speex");
                if (node != null) {
                    node.InnerXml = ""; //don't remove
                    ExtraPropsXml = xd.FirstChild.OuterXml;
                }
            } catch (Exception ex) {
                Utils.WriteToDebugView(String.Format("Failed writing extra properties: {0}", ex));
            }
        }

        /// <summary>
        /// Fills defaults first, then reads the speex node from ExtraPropsXml. Each attribute falls
        /// back to its default, and quality comes from vmrq when vbr is on and from q otherwise. A
        /// parse failure is logged and leaves any values already read.
        /// </summary>
        public void GetSpeexParams(out decimal quality, out Boolean vbr, out String bitrate, out Int32 complexity, out Boolean vad, out Boolean dtx, out Boolean hp) {
            quality = 10M;
            vbr = false;
            bitrate = "42200";
            complexity = 4;
            vad = false;
            dtx = false;
            hp = true;

            XmlDocument xd = new XmlDocument();
            try {
                XmlNode node;
                // Reading also creates an empty speex skeleton in ExtraPropsXml when there was
                // none.
                if (String.IsNullOrEmpty(this.ExtraPropsXml)) {
                    ExtraPropsXml = "<extra><speex/></extra>";
                    xd.LoadXml(ExtraPropsXml);
                    node = xd.SelectSingleNode("extra/speex");

                } else {
                    xd.LoadXml(this.ExtraPropsXml);
                    node = xd.SelectSingleNode("extra/speex");
                    if (node == null) {
                        xd.LoadXml(String.Format("<extra>{0}</extra>", this.ExtraPropsXml));
                        node = xd.SelectSingleNode("extra/speex");
                    }
                }

                // Convert.ToInt32 throws on non-numeric attribute text. The outer catch then logs
                // the error and keeps the values gathered so far.
                if (node != null) {
                    vbr = Convert.ToInt32(Utils.GetXmlValueDef(node, "vbr", "0")) != 0;
                    quality = Convert.ToDecimal(Utils.GetXmlValueDef(node, vbr ? "vmrq" : "q", "10"));
                    bitrate = Utils.GetXmlValueDef(node, "abr", bitrate);
                    complexity = Convert.ToInt32(Utils.GetXmlValueDef(node, "complexity", "4"));
                    vad = Convert.ToInt32(Utils.GetXmlValueDef(node, "vad", "0")) != 0;
                    dtx = Convert.ToInt32(Utils.GetXmlValueDef(node, "dtx", "0")) != 0;
                    hp = Convert.ToInt32(Utils.GetXmlValueDef(node, "hp", "1")) != 0;
                }

            } catch (Exception ex) {
                Utils.WriteToDebugView(String.Format("Failed reading extra properties: {0}", ex));
            }
        }

        /// <summary>
        /// Finds the speex node, creating &lt;extra&gt;&lt;speex/&gt;&lt;/extra&gt; or a new speex
        /// child where missing, writes every setting, then stores the document's first element back
        /// into ExtraPropsXml.
        /// </summary>
        public void SetSpeexParams(decimal quality, Boolean vbr, String bitrate, Int32 complexity, Boolean vad, Boolean dtx, Boolean hp) {
            XmlDocument xd = new XmlDocument();
            try {
                XmlNode node;
                if (String.IsNullOrEmpty(this.ExtraPropsXml)) {
                    ExtraPropsXml = "<extra><speex/></extra>";
                    xd.LoadXml(ExtraPropsXml);
                    node = xd.SelectSingleNode("extra/speex");

                } else {
                    xd.LoadXml(this.ExtraPropsXml);
                    node = xd.SelectSingleNode("extra/speex");
                    if (node == null) {
                        xd.LoadXml(String.Format("<extra>{0}</extra>", this.ExtraPropsXml));
                        node = xd.SelectSingleNode("extra/speex");
                    }
                    // The new speex node is appended to the document's first child, which is
                    // <extra> when the wrapped form was loaded.
                    if (node == null) {
                        node = xd.CreateNode(XmlNodeType.Element, "speex", null);
                        xd.FirstChild.AppendChild(node);
                    }
                }

                if (node != null) {
                    Utils.SetAttribute(xd, node, "vbr", vbr ? "1" : "0");
                    // Both forms of the quality are stored: q truncated to an integer and vmrq in
                    // full. The bitrate is also stored twice, as vbrmax and abr.
                    Utils.SetAttribute(xd, node, "q", Convert.ToString((Int32)quality));
                    Utils.SetAttribute(xd, node, "vmrq", Convert.ToString(quality));
                    Utils.SetAttribute(xd, node, "vbrmax", bitrate);
                    Utils.SetAttribute(xd, node, "abr", bitrate);
                    Utils.SetAttribute(xd, node, "complexity", Convert.ToString(complexity));
                    Utils.SetAttribute(xd, node, "vad", vad ? "1" : "0");
                    Utils.SetAttribute(xd, node, "dtx", dtx ? "1" : "0");
                    Utils.SetAttribute(xd, node, "hp", hp ? "1" : "0");
                }
                ExtraPropsXml = xd.FirstChild.OuterXml;
            } catch (Exception ex) {
                Utils.WriteToDebugView(String.Format("Failed writing extra properties: {0}", ex));
            }
        }

        /// <summary>
        /// Before serializing, embeds the rebroadcast channel list into RtmpUrl as the first query
        /// value, URL-encoded as UTF-8 and then Base64-encoded. This permanently changes RtmpUrl on
        /// the object.
        /// </summary>
        internal String ToXml(String rebroadcastChannels) {
            if (!String.IsNullOrEmpty(rebroadcastChannels) && !String.IsNullOrEmpty(RtmpUrl)) {
                var tokens = RtmpUrl.Split(new[] { '?', '&', '+' }, 2, StringSplitOptions.RemoveEmptyEntries);
                var sb = new StringBuilder();
                sb.AppendFormat("{0}?{1}", tokens[0], Convert.ToBase64String(HttpUtility.UrlEncodeToBytes(rebroadcastChannels, Encoding.UTF8)));
                if (tokens.Length > 1) {
                    for (var i = 1; i < tokens.Length; i++) {
                        sb.Append("&");
                        sb.Append(tokens[1]);
                    }
                }
                RtmpUrl = sb.ToString();
            }
            return ToXml();
        }

        /// <summary>
        /// Overload that excludes nothing.
        /// </summary>
        internal String GetExtraConfig(Boolean obfuscatePassword = false) {
            return GetExtraConfig(obfuscatePassword, null);
        }

        internal String GetExtraConfig(Boolean obfuscatePassword = false, params String[] excludeKeys) {
            if (ExtraConfig.Count <= 0) return "";

            var sb = new StringBuilder();
            foreach (var kvp in ExtraConfig) {
                if ((excludeKeys == null || excludeKeys.Length == 0 || !excludeKeys.Contains(kvp.Key)) && !String.IsNullOrEmpty(kvp.Value)) {
                    if (kvp.Key == RtmpConfig.RtmpConfig_Password && obfuscatePassword) {
                        Int32 len = kvp.Value.Length;
                        sb.AppendFormat(@"\{0}:{1}", kvp.Key, new String('*', len));
                    }
                    else
                        sb.AppendFormat(@"\{0}:{1}", kvp.Key, kvp.Value);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Overload that drops any piece starting with the AVerMedia encoder name.
        /// </summary>
        internal void SetExtraConfig(String extraConfig) {
            SetExtraConfig(extraConfig, true);
        }

        /// <summary>
        /// Parses the GetExtraConfig format and merges it into ExtraConfig through SetRtmpConfig,
        /// overwriting existing keys and keeping the others. Null or empty input changes nothing.
        /// </summary>
        internal void SetExtraConfig(String extraConfig, Boolean skipEncName) {
            if (String.IsNullOrEmpty(extraConfig)) return;

            // Splits on backslashes not followed by '{'. The leading backslash produces an empty
            // first piece, which is stored as an empty key with an empty value and is skipped
            // again on output.
            var array = Regex.Split(extraConfig, @"\\(?!{)");
            if (array.Length == 0) return;
            foreach (var str in array) {
                if (skipEncName && str.StartsWith(AVerMediaHwEncoderName, StringComparison.InvariantCultureIgnoreCase)) {
                    continue;
                }
                // Splits at the first colon, so "rtmp_nic:a:b" stores key rtmp_nic with value
                // "a:b".
                var index = str.IndexOf(':');
                // With no colon, or a colon as the last character, the whole piece (colon
                // included) becomes the key with an empty value.
                if (index < 0 || str.Length - index == 1) SetRtmpConfig(str, ""); // Set a rtmp config value without a value. (the value gets trimmed)
                else SetRtmpConfig(str.Substring(0, index), str.Substring(index + 1));
            }
        }

        /// <summary>
        /// Delegates to the Copy extension. How deep the copy goes depends on that helper.
        /// </summary>
        public Channel Clone() {
            return this.Copy();
        }

        /// <summary>
        /// Copies every instance field, including auto-property backing fields, from the other
        /// channel, skipping only null values. Empty strings and value-type fields always
        /// overwrite, and reference fields such as CodecCaps end up shared between both objects.
        /// </summary>
        [Obsolete("Use CopyFrom2 if you don't want to overwrite non-empty properties with empty properties from the specified Channel.")]
        public void CopyFrom(Channel channel) {
            var fields = typeof(Channel).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var fi in fields) {
                var value = fi.GetValue(channel);
                if (value == null) {
                    continue;
                }
                fi.SetValue(this, value);
            }
        }

        /// <summary>
        /// Like CopyFrom, but a string field is skipped when it is unchanged or when the new value
        /// is empty while the current one is not. ExtraConfig is merged key by key through
        /// SetExtraConfig instead of sharing the dictionary.
        /// </summary>
        public void CopyFrom2(Channel channel) {
            var fields = typeof(Channel).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var fi in fields) {
                var value = fi.GetValue(channel);
                if (value == null) {
                    continue;
                }
                if (fi.FieldType == typeof(String)) {
                    String newStr = (String)value;
                    String oldStr = (String)fi.GetValue(this);
                    if (newStr == oldStr || (String.IsNullOrEmpty(newStr) && !String.IsNullOrEmpty(oldStr))) {
                        continue;
                    }
                }
                // Only ExtraConfig entries with non-empty values are merged, so an entry cleared
                // on the source channel is not cleared here.
                if (fi.Name.Equals("_extraConfig", StringComparison.InvariantCultureIgnoreCase)) SetExtraConfig(channel.GetExtraConfig());
                else fi.SetValue(this, value);
            }
        }

        /// <summary>
        /// Builds a channel from a URL query string. Short aliases such as host, key and vbitrate
        /// are mapped to property names, and every other key is matched to a property by name,
        /// ignoring case, including non-public ones. Keys with empty values or no matching property
        /// are ignored.
        /// </summary>
        internal static Channel CreateFromQuery(String queryString) {
            Channel channel = null;
            var parms = HttpUtility.ParseQueryString(queryString);
            if (parms != null) {
                var keysReplacer = new Dictionary<String, String> { // fixed keys
                    {"host", "RtmpUrl"},
                    {"key", "StreamName"},
                    {"vbitrate", "MaxBitrate"},
                    {"vbufsize", "BufferSize"},
                    {"vwidth", "VideoWidth"},
                    {"vheight", "VideoHeight"},
                    {"vfps", "Framerate"},
                    {"vft", "Frametime"},
                    {"vftmode", "FrametimeMode"},
                    {"aformat", "AudioFormat"},
                    {"rec", "RecordStream"},
                    {"vcodeccmds", "CodecCommands"},
                    {"vbuftime", "BufferTime"},
                    {"overridefps", "DontUseDefaultMixerFPS" },
                    {"overrideres", "DontUseDefaultMixerResolution" }
                };
                channel = new Channel();
                var channelType = channel.GetType();
                // Keys are processed in query order. The Frametime and Framerate cases depend on
                // that order, but Frametime ends up winning either way.
                foreach (var key in parms.AllKeys) {
                    if (key == null) {
                        continue;
                    }
                    // The alias lookup ignores case, so "Host" and "HOST" both map to RtmpUrl. A
                    // key with no alias is used as the property name itself.
                    var x = keysReplacer.FirstOrDefault(kvp => kvp.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                    String mappedKey = null;
                    if (x.Key != null) mappedKey = x.Value;
                    else mappedKey = key;
                    var strVal = parms[key];
                    if (String.IsNullOrEmpty(strVal)) {
                        continue; // If the query string doesn't contain a value then don't bother processing.
                    }
                    var channelProp = channelType.GetProperty(mappedKey, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (channelProp == null) {
                        continue;
                    }
                    // ExtraConfig is not a string property, so its value is parsed in the
                    // backslash format and merged instead of assigned.
                    if (channelProp.Name == "ExtraConfig") {
                        channel.SetExtraConfig(strVal);
                        continue;
                    }
                    var value = (Object)strVal;
                    var targetType = channelProp.PropertyType;
                    // "fast+medium" becomes the array {fast, medium}, and the first entry also
                    // becomes Preset. The NVENCPresets case below follows the same rule.
                    if (channelProp.Name == "X264Presets") {
                        var presets = strVal.Split('+', '&');
                        value = presets;
                        channel.Preset = presets[0];
                    } else if (channelProp.Name == "NVENCPresets") {
                        var presets = strVal.Split('+', '&');
                        value = presets;
                        channel.Preset = presets[0];
                    } else if (channelProp.Name == "Preset") {
                        // A single Preset seeds X264Presets only when no presets were set earlier
                        // in the query. Preset itself is still assigned below.
                        if (channel.X264Presets == null || channel.X264Presets.Length == 0) channel.X264Presets = new[] { strVal };
                    } else if (channelProp.Name == "Framerate") {
                        // Frametime has precedence over FPS
                        if (channel.Frametime == null) {
                            decimal time;
                            if (Decimal.TryParse(strVal, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out time)) {
                                // When no frame time was given yet, it is derived from the fps.
                                // For example, vfps=30 gives round(10000000/30) = 333333, and the
                                // fps override is enabled. Framerate keeps the raw "30".
                                var frmTime = (Int32)Math.Round(10000000m / time, 0);
                                channel.Frametime = frmTime.ToString();
                                channel.DontUseDefaultMixerFPS = true;
                            } else value = null;
                        }
                    } else if (channelProp.Name == "Frametime") {
                        // A valid integer frame time enables the fps override. An invalid one
                        // leaves Frametime null instead of storing the text.
                        Int32 frmTime;
                        if (Int32.TryParse(strVal, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out frmTime)) channel.DontUseDefaultMixerFPS = true;
                        else value = null;
                    } else if (channelProp.Name == "Quality") {
                        Int32 qual;
                        // The query carries the inverse scale: quality q is stored as 35 - q, so
                        // 20 becomes "15".
                        if (Int32.TryParse(strVal, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out qual)) value = (35 - qual).ToString(); //backward compatible
                        else value = null;
                    } else if (targetType == typeof(String)) {
                        // Bitrate and buffer values arrive without units. vbitrate=2500 becomes
                        // "2500k", and an audio bitrate of 128 becomes "128000".
                        if ("MaxBitrate".Equals(channelProp.Name, StringComparison.InvariantCultureIgnoreCase) || "BufferSize".Equals(channelProp.Name, StringComparison.InvariantCultureIgnoreCase)) value = strVal + "k";
                        else if ("ABitRate".Equals(channelProp.Name, StringComparison.InvariantCultureIgnoreCase)) value = strVal + "000";
                    } else {
                        // Non-string properties such as VideoWidth, RecordStream or the override
                        // flags are converted by the GetValueAsObject extension.
                        value = strVal.GetValueAsObject(targetType);
                    }
                    channelProp.SetValue(channel, value, null);
                }
                // The result is marked as created from a query through its own ExtraConfig entry.
                channel.SetRtmpConfig(RtmpConfig.IsCreatedFromQuery, "1");
                // Width and height are only kept as a pair. vwidth=1280 without vheight clears
                // both.
                if (channel.VideoHeight <= 0) channel.VideoWidth = 0;
                if (channel.VideoWidth <= 0) channel.VideoHeight = 0;
                // Quality is cleared for any CBR other than "0", matching the Quality getter,
                // which hides it in that case anyway.
                if (!String.IsNullOrEmpty(channel.CBR) && channel.CBR != "0") channel.Quality = null; // Quality is only used for variable bitrate.
            }
            return channel;
        }

        /// <summary>
        /// Copies the server-side delay from the rtmp_delay config into DelayTime, but only when
        /// the user has set a delay. An unparsable entry yields 0, and with Delay at 0 DelayTime
        /// keeps its old value.
        /// </summary>
        public void CalculateDelayTime() {
            Int32 serverDelay = 0;
            if (this.Delay != 0) {
                Int32.TryParse(this.GetRtmpConfig(RTMP_DelayName), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out serverDelay);
                DelayTime = serverDelay;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with "whip". Non-string values and null return false.
        /// </summary>
        public static Boolean IsWhipServiceType(object value) {
            return "whip".Equals(value);
        }

        public Boolean IsWhipServiceTypeNow { get { return IsWhipServiceType(ServiceType); } }

        /// <summary>
        /// Maps an H.264 profile name to the numeric profile used as ex:profile. Unknown names and
        /// null return "100", the same as "high".
        /// </summary>
        public static String GetNVProfileFromName(String name) {
            String val = null;
            switch (name) {
                case "baseline":
                    val = "66";
                    break;
                case "main":
                    val = VideoCodecEngineExProfileDefault; //Main
                    break;
                case "stereo":
                    val = "128";
                    break;
                case "high":
                    val = NVENCExProfileDefault;
                    break;
                default:
                    val = NVENCExProfileDefault; //High
                    break;
            }
            return val;
        }

        /// <summary>
        /// Maps tuning names and their short forms to numeric tuning values. Anything unrecognised,
        /// including null, returns "0".
        /// </summary>
        public static String GetNVTuningInfo(String name) {
            String val;
            switch (name) {
                case "ultra-low-latency":
                case "ull":
                    val = "3";
                    break;
                case "low-latency":
                case "ll":
                    val = "2";
                    break;
                case "high_quality":
                case "hq":
                    val = "1";
                    break;
                case "lossless":
                    val = "4";
                    break;
                default: // "undefined"
                    val = "0";
                    break;
            }
            return val;
        }

        /// <summary>
        /// Translates a few external encoder type names to this class's NVENC and AMD keys. Any
        /// other name returns null.
        /// </summary>
        public static String ProcessEBVideoCodecName(String type) {
            if (type == "jim_hevc_nvenc" || type == "obs_nvenc_hevc_tex") return Channel.NVENCHevcEncoderKey;
            else if (type == "jim_nvenc" || type == "obs_nvenc_h264_tex") return Channel.NVENCExtEncoderKey;
            else if (type == "h264_texture_amf") return Channel.VideoCodecEngine2ExtEncoderKey;
            else if (type == "h265_texture_amf") return Channel.VCEHevcEncoderKey;
            else return null;
        }

        /// <summary>
        /// Returns the profile parameter name for an encoder key. For example, libhevcvce2ext gives
        /// "ex:HevcProfile", libh264vce2ext gives "ex:Profile", and every other key gives
        /// "ex:profile".
        /// </summary>
        public static String GetVCodecProfileKeyName(String codecName) {
            var isVCE2 = Channel.VideoCodecEngine2ExtEncoderKey.Equals(codecName);
            var isVCEHevc = Channel.VCEHevcEncoderKey.Equals(codecName);
            var isVCEAv1 = Channel.AV1AMDExtEncoderKey.Equals(codecName);
            var streamType = isVCEAv1 ? "Av1" : isVCEHevc ? "Hevc" : "";
            return (isVCE2 || isVCEHevc || isVCEAv1) ? $"ex:{streamType}Profile" : "ex:profile";
        }

        /// <summary>
        /// Maps a profile name to its numeric value per encoder, ignoring case. NVENC keys always
        /// get a value through GetNVProfileFromName, while unmatched AMD names and other encoders
        /// return null.
        /// </summary>
        public static String GetVCodecProfileValueFromName(String codecName, String profileName) {
            if (Channel.VideoCodecEngine2ExtEncoderKey.Equals(codecName)) {
                if (profileName.Equals("baseline", StringComparison.InvariantCultureIgnoreCase)) return "66";
                if (profileName.Equals("main", StringComparison.InvariantCultureIgnoreCase)) return Channel.VideoCodecEngineExProfileDefault;
                if (profileName.Equals("high", StringComparison.InvariantCultureIgnoreCase)) return "100";
                if (profileName.Equals("constrained_baseline", StringComparison.InvariantCultureIgnoreCase)) return "256";
                if (profileName.Equals("constrained_high", StringComparison.InvariantCultureIgnoreCase)) return "257";
            }
            if (Channel.VCEHevcEncoderKey.Equals(codecName)) {
                if (profileName.Equals("main", StringComparison.InvariantCultureIgnoreCase)) return "1";
                if (profileName.Equals("main_10", StringComparison.InvariantCultureIgnoreCase)) return "2";
            }
            if (Channel.AV1AMDExtEncoderKey.Equals(codecName)) {
                if (profileName.Equals("main", StringComparison.InvariantCultureIgnoreCase)) return "1";
            }
            if (Channel.NVENCHevcEncoderKey.Equals(codecName) || Channel.NVENCExtEncoderKey.Equals(codecName)) return Channel.GetNVProfileFromName(profileName);
            return null;
        }

        /// <summary>
        /// Only the newer AMD encoders have a quality preset parameter, e.g. "ex:Av1QualityPreset".
        /// Every other key returns null.
        /// </summary>
        public static String GetVCodecPresetKeyName(String codecName) {
            var isVCE2 = Channel.VideoCodecEngine2ExtEncoderKey.Equals(codecName);
            var isVCEHevc = Channel.VCEHevcEncoderKey.Equals(codecName);
            var isVCEAv1 = Channel.AV1AMDExtEncoderKey.Equals(codecName);
            var streamType = isVCEAv1 ? "Av1" : isVCEHevc ? "Hevc" : "";
            return (isVCE2 || isVCEHevc || isVCEAv1) ? $"ex:{streamType}QualityPreset" : null;
        }

        /// <summary>
        /// The same preset name maps to different numbers per AMD encoder. For example, "speed" is
        /// 1 for VCE2 H.264, 5 for HEVC and 100 for AV1. Unmatched combinations return null.
        /// </summary>
        public static String GetVCodecPresetValueFromName(String codecName, String name) {
            if (Channel.VideoCodecEngine2ExtEncoderKey.Equals(codecName)) {
                if (name.Equals("balanced", StringComparison.InvariantCultureIgnoreCase)) return "0";
                if (name.Equals("speed", StringComparison.InvariantCultureIgnoreCase)) return "1";
                if (name.Equals("quality", StringComparison.InvariantCultureIgnoreCase)) return "2";
            }
            if (Channel.VCEHevcEncoderKey.Equals(codecName)) {
                if (name.Equals("balanced", StringComparison.InvariantCultureIgnoreCase)) return "0";
                if (name.Equals("speed", StringComparison.InvariantCultureIgnoreCase)) return "5";
                if (name.Equals("quality", StringComparison.InvariantCultureIgnoreCase)) return "10";
            }
            if (Channel.AV1AMDExtEncoderKey.Equals(codecName)) {
                if (name.Equals("highquality", StringComparison.InvariantCultureIgnoreCase) || name.Equals("high_quality", StringComparison.InvariantCultureIgnoreCase)) return "0";
                if (name.Equals("quality", StringComparison.InvariantCultureIgnoreCase)) return "30";
                if (name.Equals("balanced", StringComparison.InvariantCultureIgnoreCase)) return "70";
                if (name.Equals("speed", StringComparison.InvariantCultureIgnoreCase)) return "100";
            }
            return null;
        }

        /// <summary>
        /// Additional video outputs. ToXmlDocument serializes them after the main video node, each
        /// inheriting some parameters from it.
        /// </summary>
        public List<Video> Videos { get; set; }
        public List<Audio> Audios { get; set; }
        /// <summary>
        /// Does nothing when Audios is null.
        /// </summary>
        public void ForEachAudios(Action<Audio> method) {
            if (Audios != null) foreach (var item in Audios) method.Invoke(item);
        }

        public String OutputId { get; set; }
        /// <summary>
        /// The NDI channel name is returned unchanged. Every other name gets the output id
        /// appended, e.g. "Main" with OutputId "1" gives "Main&amp;output:1".
        /// </summary>
        public String Name2 { get { return NdiChannelName.Equals(Name) ? Name : GetNameWithOutputId(Name, OutputId); } }
        /// <summary>
        /// A null name counts as "", and an empty outputId adds nothing.
        /// </summary>
        public static String GetNameWithOutputId(String name, String outputId) {
            return String.Format("{0}{1}", name ?? "", (!String.IsNullOrEmpty(outputId)) ? String.Format("&output:{0}", outputId) : "");
        }
        /// <summary>
        /// Converts the zero-based OutputId to a one-based display number, so "0" gives 1. An
        /// unparsable or missing id gives 0.
        /// </summary>
        public Int32 OutputIdDispNum { get { Int32 id = 0; if (Int32.TryParse(OutputId, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out id)) id += 1; return id; } }

        public Int32 CanvasIndex { get; set; }

        /// <summary>
        /// Settings for one additional video output. It mirrors the channel's encoder properties
        /// and keeps its own codec parameter string, which ToXmlNode rebuilds and FromXmlNode
        /// parses back.
        /// </summary>
        [Serializable]
        public class Video {
            String _vCodec;
            String _quality;
            Boolean _dontUseDefaultMixerResolution;
            Boolean _dontUseDefaultMixerFPS;

            public Video() {
                CodecCaps = new CodecCapProps();
            }

            /// <summary>
            /// Never returns null, matching Channel.VCodec.
            /// </summary>
            public String VCodec {
                get { return _vCodec ?? (_vCodec = ""); }
                set { _vCodec = value; }
            }

            public String CodecCommands { get; set; }

            public String CodecCommandsCustom { get; set; }

            public String[] X264Presets { get; set; }

            public String[] NVENCPresets { get; set; }

            public String Preset { get; set; }

            public String Framerate { get; set; }

            public String Frametime { get; set; }

            public String FrametimeMode { get; set; }

            public String VBitRate { get; set; } //deprecated

            public Int32 VideoWidth { get; set; }

            public Int32 VideoHeight { get; set; }

            public String AspectMode { get; set; }

            public String MaxBitrate { get; set; }

            public String BufferSize { get; set; }

            public String BufferTime { get; set; }

            public Int32 ResizeEx { get; set; }

            public String CBR { get; set; }

            /// <summary>
            /// Hidden unless CBR is "0", as on Channel.
            /// </summary>
            public String Quality {
                get { return CBR == "0" ? _quality : ""; }
                set { _quality = value; }
            }

            public Boolean AdaptiveBR { get; set; }

            public Boolean TwoPass { get; set; }

            public Boolean LookAhead { get; set; }

            public Boolean SpatialAQ { get; set; }

            public Boolean TemporalAQ { get; set; }

            public String KeyInt { get; set; }

            public Decimal BFrames { get; set; }

            /// <summary>
            /// Uses the channel-wide SaveVideoSize setting and, like the channel version, needs
            /// both dimensions positive.
            /// </summary>
            public Boolean DontUseDefaultMixerResolution {
                get { return (Channel.SaveVideoSize || _dontUseDefaultMixerResolution) && VideoHeight > 0 && VideoWidth > 0; }
                set { _dontUseDefaultMixerResolution = value; }
            }

            /// <summary>
            /// Rewrites the stored flag from Frametime on each read, following the same rule as
            /// Channel.DontUseDefaultMixerFPS.
            /// </summary>
            public Boolean DontUseDefaultMixerFPS {
                get {
                    if (Channel.SaveVideoFps || _dontUseDefaultMixerFPS) {
                        _dontUseDefaultMixerFPS = !String.IsNullOrEmpty(Frametime);
                        if (_dontUseDefaultMixerFPS) {
                            Int32 time;
                            _dontUseDefaultMixerFPS = Int32.TryParse(Frametime, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out time) && time > 0;
                        }
                    }
                    return _dontUseDefaultMixerFPS;
                }
                set { _dontUseDefaultMixerFPS = value; }
            }

            public Boolean VideoNoise { get; set; }

            public CodecCapProps CodecCaps { get; private set; }

            public Int32 CanvasIndex { get; set; }

            /// <summary>
            /// Builds this output's &lt;video&gt; node in the main document. Its parameters start
            /// from the main video node's codec string, with only ex:ENGINE kept for AMD encoders,
            /// and are overlaid with this video's own CodecCommands and settings. The merged
            /// parameters are stored back into CodecCommands, so later calls start from the merged
            /// set.
            /// </summary>
            public XmlNode ToXmlNode(XmlNode xdMain, Boolean isLR) {
                var xd = xdMain.OwnerDocument;
                var nodeVideo = xd.CreateNode(XmlNodeType.Element, "video", null);
                var vceHmqBoostEnable = BriviRa.Quamelix.AddinFramework.Classes.StaticClass.VceHmqBoostEnable;
                String vcVceKey;
                // The encoder key comes from the name at the start of CodecCommands, or from
                // VCodec when that is empty. It decides whether the AMD parameter names apply.
                var kvpList = Utils.ParseEncoderParams(CodecCommands, out vcVceKey).ToList();
                if (String.IsNullOrEmpty(vcVceKey)) vcVceKey = this.VCodec;
                var isVCE2 = false; var isVCEHevc = false; var isVCEAv1 = false; String[] vceIncludeKeys = null;
                if (!String.IsNullOrEmpty(vcVceKey)) {
                    isVCE2 = Regex.IsMatch(vcVceKey, VideoCodecEngine2ExtEncoderKey);
                    isVCEHevc = Regex.IsMatch(vcVceKey, VCEHevcEncoderKey);
                    isVCEAv1 = Regex.IsMatch(vcVceKey, AV1AMDExtEncoderKey);
                }
                // Parses the main video's codec string. The filter callback adopts the main
                // encoder name when this video has none, and for AMD encoders keeps only
                // ex:ENGINE.
                var kvpList2 = Utils.ParseEncoderParams(Xml.GetXmlValueDef(xdMain, "codec", null), out String vc, (vcodec, key) => {
                    if (String.IsNullOrEmpty(vcVceKey)) {
                        vcVceKey = vcodec;
                        isVCE2 = Regex.IsMatch(vcVceKey, VideoCodecEngine2ExtEncoderKey);
                        isVCEHevc = Regex.IsMatch(vcVceKey, VCEHevcEncoderKey);
                        isVCEAv1 = Regex.IsMatch(vcVceKey, AV1AMDExtEncoderKey);
                    }
                    //Ignore non-VCE2 codec settings
                    if (vceIncludeKeys == null && (isVCE2 || isVCEHevc || isVCEAv1)) vceIncludeKeys = new[] { $"ex:ENGINE" }; //0 = cpu, 1 = direct3d9, 2 = openCL
                    // For non-AMD encoders every inherited parameter is kept.
                    return vceIncludeKeys == null || vceIncludeKeys.Contains(key, StringComparer.InvariantCultureIgnoreCase);
                }).ToList();

                // The video's own parameters replace inherited ones with the same key in place,
                // and new keys are inserted at their own position.
                for (var position = 0; position < kvpList.Count; position++) {
                    var item = kvpList[position];
                    var index = kvpList2.FindIndex(e => e.Key == item.Key);
                    if (index >= 0) kvpList2[index] = item;
                    else kvpList2.Insert(position, item);
                }
                // ToDictionary requires unique keys across the merged list.
                var kvpD = kvpList2.ToDictionary(k => k.Key, e => e.Value);

                // The codec attribute will be the encoder key followed by the flattened
                // parameters.
                var vceBuilder = new StringBuilder(vcVceKey);
                // For non-AMD encoders each NVENC preset overwrites ex:preset after any leading
                // '&' is trimmed, so the last preset wins.
                if (!isVCEAv1 && !isVCE2 && !isVCEHevc) {
                    var presetBuilder = new StringBuilder();
                    if (NVENCPresets != null && NVENCPresets.Length > 0)
                        foreach (var preset in NVENCPresets) {
                            kvpD["ex:preset"] = preset.TrimStart('&');
                            presetBuilder.Append("&" + preset);
                        }
                    Utils.SetAttribute(xd, nodeVideo, "nvencPresets", presetBuilder.ToString());
                }
                var streamType = isVCEAv1 ? "Av1" : isVCEHevc ? "Hevc" : "";
                String maxBitrateKbps = null;
                // MaxBitrate is written to the node as given, e.g. "6000k", while maxBitrateKbps
                // drops the k.
                if (!String.IsNullOrEmpty(MaxBitrate)) {
                    maxBitrateKbps = Regex.Replace(MaxBitrate, "k", "", RegexOptions.IgnoreCase);
                    Utils.SetAttribute(xd, nodeVideo, "maxBitrate", MaxBitrate);
                }

                Int32 tempBitrate;
                // A positive integer bitrate is converted to bits per second, "6000" to "6000000",
                // and becomes averageBitRate for non-AMD encoders. A value that is not a positive
                // integer keeps the kbps text for the settings below.
                if (Int32.TryParse(maxBitrateKbps, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out tempBitrate) && tempBitrate > 0) {
                    maxBitrateKbps = (tempBitrate * 1000).ToString(NumberFormatInfo.InvariantInfo);
                    if (!isVCEAv1 && !isVCE2 && !isVCEHevc) kvpD["ex:averageBitRate"] = maxBitrateKbps;
                }
                // VBR path. AMD gets the same value for peak and target bitrate, and the other
                // encoders get maxBitRate and mode "32" or "1" depending on TwoPass.
                if (CBR == "0") {
                    if (!String.IsNullOrEmpty(maxBitrateKbps)) {
                        if ((isVCEAv1 || isVCE2 || isVCEHevc)) {
                            kvpD[$"ex:{streamType}PeakBitrate"] = maxBitrateKbps;
                            kvpD[$"ex:{streamType}TargetBitrate"] = maxBitrateKbps;
                        } else kvpD["ex:maxBitRate"] = maxBitrateKbps;
                    }
                    if (!isVCEAv1 && !isVCE2 && !isVCEHevc) kvpD[exRateControlMode] = TwoPass ? "32" : "1"; //VBR
                } else {
                    // CBR path. b and the target bitrate use the bits-per-second value, and for
                    // non-AMD encoders maxBitRate and averageBitRate are set to the same value.
                    if (!String.IsNullOrEmpty(maxBitrateKbps)) {
                        kvpD["b"] = maxBitrateKbps;
                        if (isVCEAv1 || isVCE2 || isVCEHevc) kvpD[$"ex:{streamType}TargetBitrate"] = maxBitrateKbps;
                        else kvpD["ex:maxBitRate"] = kvpD["ex:averageBitRate"] = maxBitrateKbps; //host override ex:averageBitRate
                    }
                    // The AMD rate control and filler keys are built with the stream-type prefix.
                    // The filler key names end in a colon as written here.
                    if (isVCEAv1) {
                        kvpD[$"ex:{streamType}RateControlMethod"] = "3";
                        kvpD[$"ex:{streamType}FillerData:"] = "1";
                    } else if (isVCEHevc) {
                        kvpD[$"ex:{streamType}RateControlMethod"] = "3";
                        kvpD[$"ex:{streamType}FillerDataEnable:"] = "1";
                    } else if (isVCE2) {
                        kvpD[$"ex:{streamType}RateControlMethod"] = "1";
                        kvpD[$"ex:{streamType}FillerDataEnable:"] = "1";
                    } else {
                        kvpD[exRateControlMode] = TwoPass ? "16" : "2"; //CBR
                        if (CBR == "2") kvpD["ex:enableFillerDataInsertion"] = "1";
                    }
                }
                Xml.SetAttribute(xd, nodeVideo, "cbr", CBR);

                // Same two-pass rewrite as in ToXmlDocument: "32" or "16" become "1" or "2" plus
                // ex:multiPass:1. It applies to non-AMD encoders outside local recording when the
                // SDK 12 presets are available or the key is NVENC AV1.
                if (!isLR && !isVCEAv1 && !isVCE2 && !isVCEHevc && (BriviRa.Quamelix.AddinFramework.Classes.StaticClass.IsNVENCSDK12PresetAvail || Regex.IsMatch(vcVceKey, Channel.AV1NVencExtEncoderKey))) {
                    if (kvpD.TryGetValue(Channel.exRateControlMode, out var rcMode)) {
                        var isChg = false;
                        if (isChg = "32".Equals(rcMode)) kvpD[Channel.exRateControlMode] = "1";
                        else if (isChg = "16".Equals(rcMode)) kvpD[Channel.exRateControlMode] = "2";
                        if (isChg) kvpD["ex:multiPass"] = "1";
                    }
                }
                Xml.SetAttribute(xd, nodeVideo, "twoPass", TwoPass ? "1" : "0");

                // B-frame, lookahead and AQ parameters apply only to non-AMD encoders and follow
                // the same capability rules as the channel's NVENC branch.
                if (!isVCEAv1 && !isVCE2 && !isVCEHevc) {
                    // For example, BFrames 2 with MaxBFrames 4 gives ex:frameIntervalP 3.
                    if (CodecCaps.MaxBFrames.HasValue)
                        kvpD["ex:frameIntervalP"] = (Math.Min(CodecCaps.MaxBFrames.Value, BFrames) + 1).ToString();
                    else
                        kvpD["ex:frameIntervalP"] = (BFrames + 1).ToString();

                    Xml.SetAttribute(xd, nodeVideo, "bFrames", BFrames.ToString());

                    if (LookAhead && CodecCaps.SupportLookahead == 1) {
                        kvpD["ex:enableLookahead"] = "1";
                        kvpD["ex:lookaheadDepth"] = BriviRa.Quamelix.AddinFramework.Classes.StaticClass.NvencParamLookaheadDepth;
                    } else {
                        var removed = kvpD.Remove("ex:enableLookahead");
                        removed = kvpD.Remove("ex:lookaheadDepth");
                    }

                    Xml.SetAttribute(xd, nodeVideo, "lookAhead", (LookAhead && CodecCaps.SupportLookahead == 1) ? "1" : "0");

                    if (SpatialAQ) kvpD["ex:enableAQ"] = "1";
                    Xml.SetAttribute(xd, nodeVideo, "spatialAQ", SpatialAQ ? "1" : "0");

                    if (TemporalAQ && CodecCaps.SupportTemporalAQ == 1) kvpD["ex:enableTemporalAQ"] = "1";
                    Xml.SetAttribute(xd, nodeVideo, "temporalAQ", (TemporalAQ && CodecCaps.SupportTemporalAQ == 1) ? "1" : "0");
                }

                Single flt;
                // Here Framerate is frames per second. 30 gives a frame time of 333333, stored
                // back into Frametime. AMD encoders get "30,1", and the others get ex:fps
                // "10000000/333333".
                if (Single.TryParse(Framerate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out flt)) {
                    Xml.SetAttribute(xd, nodeVideo, "framerate", Framerate);
                    var frmt = (Int32)Math.Round(10000000f / flt);
                    if (!Single.IsInfinity(frmt)) {
                        Xml.SetAttribute(xd, nodeVideo, "frametime", Frametime = frmt.ToString(NumberFormatInfo.InvariantInfo));
                        if (isVCEAv1 || isVCE2 || isVCEHevc) kvpD[$"ex:{streamType}FrameRate"] = $"{Convert.ToInt32(flt)},1";
                        else kvpD["ex:fps"] = "10000000/" + Frametime;
                        if (!String.IsNullOrEmpty(FrametimeMode))
                            Xml.SetAttribute(xd, nodeVideo, "frametimemode", FrametimeMode);
                    }
                }
                Single flt2;
                // The GOP length is Framerate times KeyInt. For example, 30 and 2 give 60, written
                // to GOPSize, IDRPeriod, or gopLength plus idrPeriod depending on the encoder. It
                // is skipped when Framerate did not parse, leaving flt at 0.
                if (!String.IsNullOrEmpty(KeyInt) && Single.TryParse(KeyInt, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out flt2)) {
                    Xml.SetAttribute(xd, nodeVideo, "keyint", KeyInt);
                    var length = Math.Round(flt * flt2).ToString(NumberFormatInfo.InvariantInfo);
                    if (flt > 0) {
                        if (isVCEAv1 || isVCEHevc) kvpD[$"ex:{streamType}GOPSize"] = length;
                        else if (isVCE2) kvpD["ex:IDRPeriod"] = length;
                        else {
                            kvpD["ex:gopLength"] = length;
                            kvpD["ex:idrPeriod"] = length;
                        }
                    }
                }
                Xml.SetAttribute(xd, nodeVideo, "adaptivebr", AdaptiveBR ? "1" : "0");

                // Buffer size in bits per second: "5000k" becomes "5000000".
                if (!String.IsNullOrEmpty(BufferSize)) {
                    var vbvBufferSize = Regex.Replace(BufferSize, "k", "", RegexOptions.IgnoreCase) + "000";
                    if (isVCEAv1 || isVCE2 || isVCEHevc) kvpD[$"ex:{streamType}VBVBufferSize"] = vbvBufferSize;
                    else kvpD["ex:vbvBufferSize"] = vbvBufferSize;
                    Xml.SetAttribute(xd, nodeVideo, "bufferSize", BufferSize);
                }

                // The AV1 key has no "Enable" suffix, matching the channel's AMD branch.
                if (isVCEAv1 || isVCE2 || isVCEHevc) {
                    kvpD[$"ex:{streamType}HighMotionQualityBoost{(isVCEAv1 ? "" : "Enable")}"] = vceHmqBoostEnable ? "1" : "0";
                }

                // VCE2 B-frame settings use the integer part of BFrames and apply only when the
                // capabilities report support.
                if (isVCE2 && CodecCaps.SupportBFrames == 1) {
                    kvpD["ex:MaxConsecutiveBPictures"] = $"{(Int32)BFrames}";
                    kvpD["ex:BPicturesPattern"] = $"{(Int32)BFrames}";
                    if (BFrames > 0M) kvpD["ex:AdaptiveMiniGOP"] = "1";
                }
                if (!String.IsNullOrEmpty(BufferTime)) {
                    Xml.SetAttribute(xd, nodeVideo, "bufferTime", BufferTime);
                }
                Xml.SetAttribute(xd, nodeVideo, "width", VideoWidth.ToString());
                Xml.SetAttribute(xd, nodeVideo, "height", VideoHeight.ToString());
                // ResizeEx is reset to 0 on the object and written as "0". Width and height are
                // always written, unlike on the main channel node.
                Xml.SetAttribute(xd, nodeVideo, "resizeex", Convert.ToString(ResizeEx = 0, NumberFormatInfo.InvariantInfo));
                if (!String.IsNullOrEmpty(AspectMode))
                    Xml.SetAttribute(xd, nodeVideo, "aspectmode", AspectMode);
                if (VideoNoise) Utils.SetAttribute(xd, nodeVideo, "noise", "1");

                // Profile 100 is added for non-AMD encoders only when no ex:profile was inherited
                // or set.
                if (!kvpD.ContainsKey("ex:profile") && !isVCEAv1 && !isVCE2 && !isVCEHevc) {
                    kvpD["ex:profile"] = Channel.NVENCExProfileDefault;
                }
                // The merged dictionary becomes the new CodecCommands.
                this.CodecCommands = kvpD.ToString("&", ":");
                Utils.SetAttribute(xd, nodeVideo, "codecCommands", this.CodecCommands);
                vceBuilder.Append("&" + this.CodecCommands);
                Utils.SetAttribute(xd, nodeVideo, "codec", vceBuilder.ToString());

                // The output attribute carries CanvasIndex.
                Utils.SetAttribute(xd, nodeVideo, "output", CanvasIndex.ToString());
                return nodeVideo;
            }

            /// <summary>
            /// Rebuilds a Video from a node written by ToXmlNode. Rate mode, bitrate, B-frames, GOP
            /// and buffer values are recovered from the codec parameters where possible, with the
            /// node's plain attributes as fallback.
            /// </summary>
            public static Video FromXmlNode(XmlNode xnV) { //convert from Channel Video node to Video object
                var video = new Video();
                // The nvencPresets attribute, if present, becomes a single-element array holding
                // the whole '&'-joined string.
                video.NVENCPresets = Xml.GetXmlValueDef(xnV, "nvencPresets", null) is String nvencPresetsValue ? new[] { nvencPresetsValue } : null;

                String vcVceKey;
                // The encoder name becomes VCodec, and the remaining parameters drive the fields
                // below.
                var kvpD = Utils.ParseEncoderParams(Xml.GetXmlValueDef(xnV, "codec", null), out vcVceKey);
                video.VCodec = vcVceKey;
                video.CodecCommandsCustom = Xml.GetXmlValueDef(xnV, "codecCommandsCustom", null);

                Int32 tempBitrate;
                // averageBitRate in bits per second becomes kbps with integer division. For
                // example, 6000000 gives "6000k" and 2500500 gives "2500k".
                if (kvpD.TryGetValue("ex:averageBitRate", out vcVceKey) && Int32.TryParse(vcVceKey, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out tempBitrate)) {
                    video.MaxBitrate = (tempBitrate / 1000).ToString("0k", NumberFormatInfo.InvariantInfo);
                }
                kvpD.TryGetValue("ex:enableFillerDataInsertion", out vcVceKey);
                Int32 temp;
                decimal temp2;
                Single flt;
                Int32 temp3;
                // The CBR mode is inferred. Filler insertion gives "2". A b parameter equal to
                // both maxBitRate and averageBitRate gives "1". Any other b gives "0", with
                // Quality taken from the quality attribute or ex:crf. With neither filler nor b,
                // CBR stays null.
                if (vcVceKey == "1") {
                    video.CBR = "2";
                } else if (kvpD.TryGetValue("b", out vcVceKey)) {
                    kvpD.TryGetValue("ex:maxBitRate", out var testKey1);
                    kvpD.TryGetValue("ex:averageBitRate", out var testKey2);
                    if (!String.IsNullOrEmpty(vcVceKey) && vcVceKey == testKey1 && vcVceKey == testKey2) {
                        video.CBR = "1";
                    } else {
                        video.CBR = "0";
                        vcVceKey = Xml.GetXmlValueDef(xnV, "quality", "");
                        if (String.IsNullOrEmpty(vcVceKey)) kvpD.TryGetValue("ex:crf", out vcVceKey);
                        video.Quality = vcVceKey;
                    }
                }
                video.BufferTime = Xml.GetXmlValueDef(xnV, "bufferTime", "");
                if (Int32.TryParse(Xml.GetXmlValueDef(xnV, "width", null), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out temp)) {
                    video.VideoWidth = temp;
                }
                if (Int32.TryParse(Xml.GetXmlValueDef(xnV, "height", null), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out temp)) {
                    video.VideoHeight = temp;
                }
                if (Int32.TryParse(Xml.GetXmlValueDef(xnV, "resizeex", null), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out temp)) {
                    video.ResizeEx = temp;
                }
                video.AspectMode = Xml.GetXmlValueDef(xnV, "aspectmode", null);
                video.AdaptiveBR = Xml.GetXmlValueDef(xnV, "adaptivebr", null) == "1";
                // Two-pass is assumed when the rate mode is "32" or "16", otherwise it is taken
                // from the twoPass attribute.
                var foundRcKey = kvpD.TryGetValue(exRateControlMode, out vcVceKey);
                video.TwoPass = (vcVceKey == "32" || vcVceKey == "16") ? true : Xml.GetXmlValueDef(xnV, "twoPass", null) == "1";
                // The bframes attribute wins. Otherwise frameIntervalP minus one is used, so 3
                // gives 2. If neither parses, the out value leaves BFrames at 0.
                if (!Decimal.TryParse(Xml.GetXmlValueDef(xnV, "bframes", null), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out temp2)) {
                    if (kvpD.TryGetValue("ex:frameIntervalP", out vcVceKey) && Decimal.TryParse(vcVceKey, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out temp2)) {
                        temp2 -= 1;
                    }
                }
                video.BFrames = temp2;
                var isLAEnabled = kvpD.TryGetValue("ex:enableLookahead", out vcVceKey);
                // Lookahead, spatial AQ and temporal AQ are each on when either the attribute or
                // the matching parameter is "1".
                video.LookAhead = (Xml.GetXmlValueDef(xnV, "lookAhead", null) == "1") || vcVceKey == "1";

                kvpD.TryGetValue("ex:enableAQ", out vcVceKey);
                video.SpatialAQ = (Xml.GetXmlValueDef(xnV, "spatialAQ", null) == "1") || vcVceKey == "1";

                var isTAqSet = kvpD.TryGetValue("ex:enableTemporalAQ", out vcVceKey);
                video.TemporalAQ = (Xml.GetXmlValueDef(xnV, "temporalAQ", null) == "1") || vcVceKey == "1";
                video.Framerate = Xml.GetXmlValueDef(xnV, "framerate", null);
                // With a numeric framerate, KeyInt is gopLength divided by framerate and
                // truncated. For example, 60 and 30 give 2, and 75 and 30 also give 2. Without a
                // numeric framerate, the keyint attribute is used instead.
                if (Single.TryParse(video.Framerate, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out flt)) {
                    Double length;
                    if (kvpD.TryGetValue("ex:gopLength", out vcVceKey) && Double.TryParse(vcVceKey, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out length)) {
                        var keyInt = (Int32)(length / flt); //not valid for avsnvenc
                        video.KeyInt = keyInt.ToString(NumberFormatInfo.InvariantInfo);
                    }
                } else {
                    video.KeyInt = Xml.GetXmlValueDef(xnV, "keyint", null);
                }
                // Framerate is read again from the attribute, and Frametime is taken as written
                // rather than recomputed.
                video.Framerate = Xml.GetXmlValueDef(xnV, "framerate", null);
                video.Frametime = Xml.GetXmlValueDef(xnV, "frametime", null);
                video.FrametimeMode = Xml.GetXmlValueDef(xnV, "frametimemode", null);
                // vbvBufferSize in bits per second becomes kbps with a k: 5000000 becomes "5000k".
                if (kvpD.TryGetValue("ex:vbvBufferSize", out vcVceKey) && Int32.TryParse(vcVceKey, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out temp3)) {
                    video.BufferSize = (temp3 / 1000).ToString("0k", NumberFormatInfo.InvariantInfo);
                }
                // CodecCommands keeps every parsed parameter except the encoder name, so ToXmlNode
                // rebuilds from the same set.
                video.CodecCommands = kvpD.ToString("&", ":");
                return video;
            }
        }
        /// <summary>
        /// One audio track's settings. Codec never returns null, and the other fields are plain
        /// values.
        /// </summary>
        public class Audio {
            String _codec;

            public Audio() {
            }

            public String Codec {
                get { return _codec ?? (_codec = ""); }
                set { _codec = value; }
            }

            public String BitRate { get; set; }

            public String Format { get; set; }

            public String Format2 { get; set; }

            public Boolean IsVodTrack { get; set; }
        }
        /// <summary>
        /// Encoder capabilities. A null value means unknown: MaxBFrames null skips the B-frame
        /// clamp, and the Support flags only enable a feature when they equal 1.
        /// </summary>
        public class CodecCapProps {
            public CodecCapProps() {
            }

            /// <summary>
            /// Upper bound for B-frames. frameIntervalP is capped at this value plus one.
            /// </summary>
            public Int32? MaxBFrames { get; set; }

            public Int32? SupportBFrames { get; set; } //0 or 1

            public Int32? SupportTemporalAQ { get; set; } //0 or 1

            public Int32? SupportLookahead { get; set; } //0 or 1
        }
    }
}
