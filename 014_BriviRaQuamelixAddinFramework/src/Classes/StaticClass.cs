/*
 * Holds the addin framework's settings as lazily cached static properties. Each getter reads its
 * value once through CheckConfig, which passes a config key, a startup-argument key and defaults
 * to the shared CustomConfig, then keeps the result in a nullable static field for the rest of the
 * process. Startup arguments enter through the LoginParams setter. It makes sure the XML settings
 * file is loaded, splits the arguments into one main dictionary and three prefixed ones, hands the
 * main one to CustomConfig, and then publishes version and dev-build flags to the request headers.
 * Because values are cached on first read, a getter that runs before CustomConfig is loaded and
 * given the startup arguments keeps whatever CustomConfig returned then. A few settings derive
 * from others: the Facebook scope grows with the friends-count and ads settings, and the audio
 * engine choice depends on AudioMode.
 */
namespace BriviRa.Quamelix.AddinFramework.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;

    public class StaticClass
    {
        /// <summary>
        /// Return value of SplitStartArgs, set by the LoginParams setter and passed to
        /// CustomConfig.LoadStartupDic; it stays null until a non-empty argument array is set.
        /// </summary>
        internal static Dictionary<string, string> loginParamsDic;
        /// <summary>
        /// These three are the out dictionaries of SplitStartArgs, paired with the prefixes "p:"
        /// (BroadcasterParams), "vp:" (VideoItemPropsDefault) and "po:" (BroadcasterPostParams);
        /// every non-empty LoginParams set replaces all three with new dictionaries.
        /// </summary>
        internal static Dictionary<string, string> BroadcasterParams;
        internal static Dictionary<string, string> BroadcasterPostParams;
        internal static Dictionary<string, string> VideoItemPropsDefault;
        /// <summary>
        /// Last array given to LoginParams, stored even when it is null or empty.
        /// </summary>
        private static string[] loginParams;
        /// <summary>
        /// The backing fields below use null to mean "not read yet": the first getter call fills
        /// the field, and later calls return the cached value without asking CustomConfig again.
        /// </summary>
        private static bool? streamBWAutoAdjust;
        private static string overrideQuameLixClientName;
        private static bool? keepMainWindowAlwaysOnTop;
        private static string forcedLocalRecordingX264Preset;
        private static bool? useGeneralSampleRate;
        private static bool? restructureMainMenuForXbc5003;
        private static string nvencParamLookaheadDepth;
        private static bool? enableVbvBufferUIForNvenc;
        private static bool? checkBwtFtlConn;
        private static string facebookAppSecret;
        private static string facebookAppKey;
        private static string facebookApiVersion;
        private static string facebookOutputScope;
        private static int? facebookMinFriendsCountForStream;
        private static bool? facebookSupportAds;
        private static bool? facebookScopeAsHeader;
        private static bool? useIpV4Only;
        private static byte? newBwTestBuildupSec;
        private static byte? newBwTestBuildupSecMax;
        private static ulong? maxSegBytes;
        private static bool? allowDebugForQuameLixHttps;
        private static string productNameShort;
        private static int? bwTestRunSecs;
        private static string rtmp_BwMsgSize;
        private static bool? useFasterPlgParsing;
        private static bool? shareOutputWithRecording;
        private static bool? multitrackCopy;
        private static bool? destroyCefBrowserWindowOnClose;
        private static string unhandledExceptionLogEmailUrl;
        private static bool? useBMSDKEnumForPlayout;
        private static string twitchOutputScope;
        private static string twitchClientId;
        private static string twitchClientSecret;
        private static bool? useMixerXsAuthUrl;
        private static string mixerOutputScope;
        private static string mixerClientId;
        private static string mixerClientSecret;
        private static bool? useYTXsAuthUrl;
        private static string youTubeOutputScope;
        private static IEnumerable<string> youTubeOutputScopeList;
        private static string youTubeClientId;
        private static string youTubeClientSecret;
        private static string youTubeApiKey;
        private static string youTubeDevKey;
        private static string youTubeAppName;
        private static string runAsVersion;
        private static string nvencAsDefaultMatchRegex;
        private static bool? isDevBuild;
        private static bool? currentProcessIsRunningAsAdmin;
        private static bool? vceHmqBoostEnable;
        private static int? experimentalAudioEngine;
        /// <summary>
        /// Has no config lookup; it stays null until the AudioMode setter runs, and
        /// ExperimentalAudioEngine compares against it.
        /// </summary>
        private static int? audioMode;
        private static string temp_MultiVodTrack;

        private static string pluginAuthCallbackUrl;
        private static bool? useExternalBrowserForAuth2;
        private static bool? useConfigFileAsBackend;
        private static string spotifyClientId;
        private static string spotifyClientSecret;
        private static string spotifyScope;
        private static string kickClientId;
        private static string kickClientSecret;
        private static string kickScope;


        /// <summary>
        /// Only forwards to CustomConfig; the values already cached in this class's fields are not
        /// cleared, so properties read earlier keep their old results.
        /// </summary>
        internal static void ResetCustomSettings()
        {
            QuameLix.CommonUtils.App.CustomConfig.ResetCustomSettings();
        }

        /// <summary>
        /// StreamBWAutoAdjust compares against these words with exact, case-sensitive equality, so
        /// "No" or "FALSE" do not count as negative.
        /// </summary>
        internal static string[] NegativeValues = new string[] { "no", "0", "false" };

        internal static string[] PositiveValues = new string[] { "yes", "1", "true" };

        /// <summary>
        /// Read from the assembly resources when the type is initialized, then passed as the
        /// defaults for TwitchClientId and TwitchClientSecret.
        /// </summary>
        private static string TwitchClientId_QuameLixApi = BriviRa.Quamelix.AddinFramework.Properties.Resources.TwitchClientId_QuameLixApi;
        private static string TwitchClientSecret_QuameLixApi = BriviRa.Quamelix.AddinFramework.Properties.Resources.TwitchClientSecret_QuameLixApi;

        /// <summary>
        /// Runs InitAsNeeded first, so reading this property is enough to get the settings document
        /// loaded.
        /// </summary>
        internal static System.Xml.XmlDocument CustomSettings
        {
            get
            {
                InitAsNeeded();

                return QuameLix.CommonUtils.App.CustomConfig.CustomSettings;
            }
        }

        /// <summary>
        /// An empty ClientName serves as the "not loaded yet" test. The first call sets it to
        /// "broadcaster" and loads XmlSettings2.xml from the application's startup folder; later
        /// calls see a non-empty name and do nothing. If other code sets ClientName first, this
        /// method never loads the file.
        /// </summary>
        private static void InitAsNeeded()
        {
            if (string.IsNullOrEmpty(QuameLix.CommonUtils.App.CustomConfig.ClientName))
            {
                QuameLix.CommonUtils.App.CustomConfig.ClientName = "broadcaster";
                QuameLix.CommonUtils.App.CustomConfig.LoadCustomSettings(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "XmlSettings2.xml"));
            }
        }

        /// <summary>
        /// Write-only entry point for the process's startup arguments; each set re-splits the new
        /// array and refreshes the request headers.
        /// </summary>
        internal static string[] LoginParams
        {
            set
            {
                // Runs before the arguments are handled, so the settings file is loaded ahead of
                // LoadStartupDic.
                InitAsNeeded();

                StaticClass.loginParams = value;
                // A null or empty array skips splitting. The four dictionaries are left as they
                // were, which is null on a first call, and CustomConfig receives no startup
                // values.
                if (StaticClass.loginParams != null && StaticClass.loginParams.Length != 0)
                {
                    StaticClass.loginParamsDic = StaticClass.SplitStartArgs(StaticClass.loginParams, 
                        out StaticClass.BroadcasterParams, out StaticClass.VideoItemPropsDefault, out StaticClass.BroadcasterPostParams);

                    QuameLix.CommonUtils.App.CustomConfig.LoadStartupDic(StaticClass.loginParamsDic);
                }
                
                // These version and header updates run on every set, even for empty arguments.
                // IsDevBuild is derived from the file version the first time it is read and then
                // reused.
                QuameLix.CommonUtils.VersionUtil.ClientVersion = Utils.AssemblyFileVersion;

                QuameLix.CommonUtils.App.RequestHeaders.IsPTR = false;
                QuameLix.CommonUtils.App.RequestHeaders.IsDevBuild = IsDevBuild;
            }
        }

        /// <summary>
        /// Always creates three new, empty output dictionaries before delegating, so every out
        /// parameter is assigned. Each prefix is passed directly before the dictionary it goes
        /// with, and the shared splitter's result becomes the main dictionary.
        /// </summary>
        internal static Dictionary<string, string> SplitStartArgs(string[] args, out Dictionary<string, string> broadcasterParams
            , out Dictionary<string, string> defaultVideoItemProps, out Dictionary<string, string> broadcasterPostParams)
        {
            broadcasterParams = new Dictionary<string, string>();
            defaultVideoItemProps = new Dictionary<string, string>();
            broadcasterPostParams = new Dictionary<string, string>();

            return QuameLix.CommonUtils.Utils.SplitStartArgs(args, "p:", broadcasterParams
                , "vp:", defaultVideoItemProps
                , "po:", broadcasterPostParams);
        }

        /// <summary>
        /// Setting that may be pipe-separated; only the first non-empty piece decides the flag, and
        /// the result is computed once.
        /// </summary>
        internal static bool StreamBWAutoAdjust
        {
            get
            {
                if (!streamBWAutoAdjust.HasValue)
                {
                    // Traced: "false|800" gives a first piece "false", which is in NegativeValues,
                    // so it becomes "0" and the result is false. "2|800" gives "2", so the result
                    // is true. An empty result falls back to "1", which is true. "|" yields no
                    // pieces, so the string stays "|", which is true.
                    string defVal = "1";
                    string autoAdjust2 = StaticClass.CheckConfig<string>("STREAMBWAUTOADJUST2", "streambwautoadjust2", defVal);
                    if (!string.IsNullOrEmpty(autoAdjust2))
                    {
                        string[] split = autoAdjust2.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        if (split != null)
                        {
                            if (split.Length >= 1)
                            {
                                if (NegativeValues.Contains(split[0])) autoAdjust2 = "0";
                                else autoAdjust2 = split[0];
                            }
                        }
                    }
                    else
                        autoAdjust2 = defVal;

                    // Anything other than the exact string "0" turns adjustment on.
                    streamBWAutoAdjust = !autoAdjust2.Equals("0");
                }

                return streamBWAutoAdjust.Value;
            }
        }

        /// <summary>
        /// Read once with "QuameLixBroadcaster" as the default and then cached; nothing in this
        /// class resets it.
        /// </summary>
        public static string OverrideQuameLixClientName
        {
            get
            {
                if (overrideQuameLixClientName == null)
                    overrideQuameLixClientName = StaticClass.CheckConfig<string>("XSPLITCLIENTNAME", "xsplitclientname", "QuameLixBroadcaster");

                return overrideQuameLixClientName;
            }
        }

        /// <summary>
        /// Shorthand that uses one default for both the absent and the invalid case.
        /// </summary>
        public static T CheckConfig<T>(string configKey, string startupArgsKey, T defaultVal)
        {
            return CheckConfig<T>(configKey, startupArgsKey, defaultVal, defaultVal);
        }

        /// <summary>
        /// Fixes refreshAppConfig and tryStoredData to false, which is the form used by almost
        /// every property in this class.
        /// </summary>
        public static T CheckConfig<T>(string configKey, string startupArgsKey, T defaultValIfAbsent, T defaultValIfInvalid)
        {
            return CheckConfig<T>(configKey, startupArgsKey, false, defaultValIfAbsent, defaultValIfInvalid, false);
        }

        /// <summary>
        /// Passes every argument unchanged to CustomConfig.CheckConfig, so the lookup order and the
        /// meaning of a null or empty key are decided there.
        /// </summary>
        public static T CheckConfig<T>(string configKey, string startupArgsKey, bool refreshAppConfig, T defaultValIfAbsent, T defaultValIfInvalid, bool tryStoredData)
        {
            return QuameLix.CommonUtils.App.CustomConfig.CheckConfig<T>(configKey, startupArgsKey, refreshAppConfig, defaultValIfAbsent, defaultValIfInvalid, tryStoredData);
        }

        /// <summary>
        /// Only the startup-argument key is given; the config key is null. The setter overwrites
        /// the cached value directly, and ResetAlwaysOnTop clears it so that the next read asks
        /// CustomConfig again.
        /// </summary>
        public static bool KeepMainWindowAlwaysOnTop
        {
            get
            {
                if (!keepMainWindowAlwaysOnTop.HasValue)
                    keepMainWindowAlwaysOnTop = CheckConfig<bool>(null, "alwaysontop", false);

                return keepMainWindowAlwaysOnTop.Value;
            }

            set { keepMainWindowAlwaysOnTop = value; }
        }

        /// <summary>
        /// This is the one setting in this class with its own reset back to "not read yet".
        /// </summary>
        internal static void ResetAlwaysOnTop()
        {
            keepMainWindowAlwaysOnTop = null;
        }

        /// <summary>
        /// Computed once; the result is either a pair that matches the pattern below or
        /// "ultrafast".
        /// </summary>
        public static string ForcedLocalRecordingX264Preset
        {
            get
            {
                if (forcedLocalRecordingX264Preset == null)
                {
                    forcedLocalRecordingX264Preset = CheckConfig<string>("FORCEDLRX264PRESET", "forcedlrx264preset", "ultrafast");                    

                    // The pattern accepts only a preset name written twice with a comma, such as
                    // "slow,slow". Any other value, including the plain "ultrafast" default, is
                    // replaced with "ultrafast".
                    if (!System.Text.RegularExpressions.Regex.IsMatch(forcedLocalRecordingX264Preset, "^(ultrafast,ultrafast|superfast,superfast|veryfast,veryfast|faster,faster|fast,fast|medium,medium|slow,slow|slower,slower|veryslow,veryslow|placebo,placebo)$"))
                        forcedLocalRecordingX264Preset = "ultrafast";
                }

                return forcedLocalRecordingX264Preset;
            }
        }

        public static bool UseGeneralSampleRate
        {
            get
            {
                if (!useGeneralSampleRate.HasValue) useGeneralSampleRate = CheckConfig<bool>("USEGENERALSAMPLERATE", "usegeneralsamplerate", true);

                return useGeneralSampleRate.Value;
            }
        }

        /// <summary>
        /// Only the startup-argument key is given; the default is true.
        /// </summary>
        public static bool RestructureMainMenuForXbc5003
        {
            get
            {
                if (!restructureMainMenuForXbc5003.HasValue) restructureMainMenuForXbc5003 = CheckConfig<bool>(null, "restructuremainmenuforxbc5003", true);

                return restructureMainMenuForXbc5003.Value;
            }
        }

        /// <summary>
        /// Kept as a string; a null or empty result falls back to "16", the same as the default.
        /// </summary>
        internal static string NvencParamLookaheadDepth
        {
            get
            {
                if (nvencParamLookaheadDepth == null)
                {
                    nvencParamLookaheadDepth = CheckConfig<string>("NVENCPARAMLOOKAHEADDEPTH", "nvencparamlookaheaddepth", "16");
                    if (string.IsNullOrEmpty(nvencParamLookaheadDepth))
                        nvencParamLookaheadDepth = "16";
                }

                return nvencParamLookaheadDepth;
            }
        }

        /// <summary>
        /// for NVENC, show VBV buffer size option
        /// </summary>
        internal static bool EnableVbvBufferUIForNvenc
        {
            // Defaults to true and is cached after the first read.
            get
            {
                if (!enableVbvBufferUIForNvenc.HasValue)
                    enableVbvBufferUIForNvenc = CheckConfig<bool>("ENABLEVBVBUFFERUIFORNVENC", "enablevbvbufferuifornvenc", true);

                return enableVbvBufferUIForNvenc.Value;
            }
        }

        

        /// <summary>
        /// Only the startup-argument key is given; the default is true.
        /// </summary>
        internal static bool CheckBwtFtlConn
        {
            get
            {
                if (!checkBwtFtlConn.HasValue)
                    checkBwtFtlConn = CheckConfig<bool>("", "checkbwtftlconn", true);

                return checkBwtFtlConn.Value;
            }
        }

        /// <summary>
        /// The resource string is only the default handed to CheckConfig; whatever comes back on
        /// the first read is cached. The other client ids, secrets and keys below follow the same
        /// pattern.
        /// </summary>
        public static string FacebookAppSecret
        {
            get
            {
                if (facebookAppSecret == null)
                    facebookAppSecret = StaticClass.CheckConfig<string>("FACEBOOKAPPSECRET", "facebookappsecret", BriviRa.Quamelix.AddinFramework.Properties.Resources.FacebookAppSecret_QuameLixApi);

                return facebookAppSecret;
            }
        }

        public static string FacebookAppKey
        {
            get
            {
                if (facebookAppKey == null)
                    facebookAppKey = StaticClass.CheckConfig<string>("FACEBOOKAPPKEY", "facebookappkey", BriviRa.Quamelix.AddinFramework.Properties.Resources.FacebookAppKey_QuameLixApi);

                return facebookAppKey;
            }
        }

        /// <summary>
        /// Defaults to "v3.3" and is cached as returned, without format checks.
        /// </summary>
        public static string FacebookApiVersion
        {
            get
            {
                if (facebookApiVersion == null)
                    facebookApiVersion = StaticClass.CheckConfig<string>("FACEBOOKAPIVERSION", "facebookapiversion", "v3.3");

                return facebookApiVersion;
            }
        }

        /// <summary>
        /// Builds the scope once from the configured list and then adds the scopes that other
        /// settings require.
        /// </summary>
        public static string FacebookOutputScope
        {
            get
            {
                if (facebookOutputScope == null)
                {
                    facebookOutputScope = StaticClass.CheckConfig<string>("FBOUTPUTSCOPE", "fboutputscope", "publish_actions,manage_pages,publish_pages");

                    // Commas and spaces both separate entries, and empty pieces are dropped, so
                    // "a, b" and "a b" both give two scopes.
                    List<string> scopes = new List<string>(facebookOutputScope.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    int count = scopes.Count;
                    // Reading these two properties here also fixes their cached values. The
                    // presence test ignores case, so an existing "User_Friends" is not duplicated.
                    if (FacebookMinFriendsCountForStream > 0 && !scopes.Contains("user_friends", StringComparer.InvariantCultureIgnoreCase))
                        scopes.Add("user_friends");

                    if (FacebookSupportAds && !scopes.Contains("ads_read", StringComparer.InvariantCultureIgnoreCase))
                        scopes.Add("ads_read");

                    // The value is rejoined only when a scope was added. For example, "a b" with
                    // ads support becomes "a,b,ads_read", while "a b" with nothing added stays "a
                    // b", separators included.
                    if (scopes.Count > count)
                        facebookOutputScope = string.Join(",", scopes.ToArray());
                }

                return facebookOutputScope;
            }
        }

        /// <summary>
        /// The newer key wins when it is zero or more. Its -1 default marks it as absent, and only
        /// then is the older key read, with a default of 0. If neither is set, the result is 0, so
        /// FacebookOutputScope adds no "user_friends".
        /// </summary>
        public static int FacebookMinFriendsCountForStream
        {
            get
            {
                if (!facebookMinFriendsCountForStream.HasValue)
                {
                    facebookMinFriendsCountForStream = StaticClass.CheckConfig<int>("FBMINFRIENDSCOUNTFORSTREAM", "fbminfriendscountforstream", -1);
                    if (facebookMinFriendsCountForStream < 0)
                        facebookMinFriendsCountForStream = StaticClass.CheckConfig<int>("MINFRIENDSCOUNTFORSTREAM", "minfriendscountforstream", 0);
                }
                return facebookMinFriendsCountForStream.Value;
            }
        }

        public static bool FacebookSupportAds
        {
            get
            {
                if (!facebookSupportAds.HasValue)
                    facebookSupportAds = StaticClass.CheckConfig<bool>("FBSUPPORTADS", "fbsupportads", false);

                return facebookSupportAds.Value;
            }
        }

        public static bool FacebookScopeAsHeader
        {
            get
            {
                if (!facebookScopeAsHeader.HasValue)
                    facebookScopeAsHeader = StaticClass.CheckConfig<bool>("FBSCOPEASHEADER", "fbscopeasheader", false);

                return facebookScopeAsHeader.Value;
            }
        }

        
        /// <summary>
        /// Reads CoreAddinManager.devDebug on every call, with no caching here.
        /// </summary>
        public static bool DevDebug { get { return CoreAddinManager.devDebug; } }

        
        public static bool UseIpV4Only
        {
            get
            {
                if (!useIpV4Only.HasValue)
                    useIpV4Only = CheckConfig<bool>("USEIPV4ONLY", "useipv4only", false);

                return useIpV4Only.Value;
            }
        }

        /// <summary>
        /// Stored as a byte with a default of 1; NewBwTestBuildupSecMax uses the same pattern with
        /// a default of 8.
        /// </summary>
        public static byte NewBwTestBuildupSec
        {
            get
            {
                if (!newBwTestBuildupSec.HasValue)
                    newBwTestBuildupSec = StaticClass.CheckConfig<byte>("NEWBWTESTBUILDUPSEC", "newbwtestbuildupsec", (byte)1);

                return newBwTestBuildupSec.Value;
            }
        }

        public static byte NewBwTestBuildupSecMax
        {
            get
            {
                if (!newBwTestBuildupSecMax.HasValue)
                    newBwTestBuildupSecMax = StaticClass.CheckConfig<byte>("NEWBWTESTBUILDUPSECMAX", "newbwtestbuildupsecmax", (byte)8);

                return newBwTestBuildupSecMax.Value;
            }
        }

        /// <summary>
        /// Defaults to 0 and is cached after the first read.
        /// </summary>
        internal static ulong MaxSegBytes
        {
            get
            {
                if (!maxSegBytes.HasValue)
                    maxSegBytes = StaticClass.CheckConfig<ulong>("MAXSEGBYTES", "maxsegbytes", 0);

                return maxSegBytes.Value;
            }
        }

        public static bool AllowDebugForQuameLixHttps
        {
            get
            {
                if (!allowDebugForQuameLixHttps.HasValue)
                    allowDebugForQuameLixHttps = CheckConfig<bool>("", "allowdebugforxsplithttps", false);

                return allowDebugForQuameLixHttps.Value;
            }
        }

        /// <summary>
        /// Always "Broadcaster"; there is no config lookup behind the null check.
        /// </summary>
        internal static string ProductNameShort
        {
            get
            {
                if (productNameShort == null)
                    productNameShort = "Broadcaster";

                return productNameShort;
            }
        }

        /// <summary>
        /// Defaults to 30 and is cached after the first read.
        /// </summary>
        public static int BwTestRunSecs
        {
            get
            {
                if (!bwTestRunSecs.HasValue)
                    bwTestRunSecs = CheckConfig<int>("BWTESTRUNSECS", "bwtestrunsecs", 30);

                return bwTestRunSecs.Value;
            }
        }

        /// <summary>
        /// Defaults to an empty string and is cached as returned.
        /// </summary>
        public static string Rtmp_BwMsgSize
        {
            get
            {
                if (rtmp_BwMsgSize == null)
                    rtmp_BwMsgSize = CheckConfig<string>("RTMP_BWMSGSIZE", "rtmp_bwmsgsize", "");

                return rtmp_BwMsgSize;
            }
        }

        public static bool UseFasterPlgParsing
        {
            get
            {
                if (!useFasterPlgParsing.HasValue)
                    useFasterPlgParsing = CheckConfig<bool>("USEFASTERPLGPARSING", "usefasterplgparsing", true);

                return useFasterPlgParsing.Value;
            }
        }

        public static bool ShareOutputWithRecording
        {
            get
            {
                if (!shareOutputWithRecording.HasValue)
                    shareOutputWithRecording = CheckConfig<bool>("SHAREOUTREC", "shareoutrec", true);

                return shareOutputWithRecording.Value;
            }
        }

        public static bool MultitrackCopy
        {
            get
            {
                if (!multitrackCopy.HasValue)
                    multitrackCopy = CheckConfig<bool>("MULTITRACKCOPY", "multitrackcopy", true);

                return multitrackCopy.Value;
            }
        }

        public static bool DestroyCefBrowserWindowOnClose
        {
            get
            {
                if (!destroyCefBrowserWindowOnClose.HasValue)
                    destroyCefBrowserWindowOnClose = CheckConfig<bool>("DESTROYCEFBROWSERWINDOWONCLOSE", "destroycefbrowserwindowonclose", true);

                return destroyCefBrowserWindowOnClose.Value;
            }
        }

        /// <summary>
        /// The configured value is resolved relative to OAuthBase.XSBaseURL by standard Uri rules.
        /// If the base does not end with a slash, its last path segment is replaced. An absolute
        /// configured URL replaces the base entirely. The resolved string is cached.
        /// </summary>
        public static string UnhandledExceptionLogEmailUrl
        {
            get
            {
                if (unhandledExceptionLogEmailUrl == null)
                    unhandledExceptionLogEmailUrl = new Uri(new Uri(OAuthBase.XSBaseURL), CheckConfig<string>("UNHANDLEDEXCEPTIONLOGEMAILURL", "unhandledexceptionlogemailurl", "1/messaging/send")).ToString();

                return unhandledExceptionLogEmailUrl;
            }
        }

        public static bool UseBMSDKEnumForPlayout
        {
            get
            {
                if (!useBMSDKEnumForPlayout.HasValue)
                    useBMSDKEnumForPlayout = CheckConfig<bool>("USEBMSDKENUMFORPLAYOUT", "usebmsdkenumforplayout", true);

                return useBMSDKEnumForPlayout.Value;
            }
        }

        /// <summary>
        /// The default is one comma-separated string of scopes. T is inferred as string from the
        /// default value.
        /// </summary>
        public static string TwitchOutputScope
        {
            get
            {
                if (twitchOutputScope == null) twitchOutputScope = CheckConfig("TWITCHOUTPUTSCOPE", "twitchoutputscope", "user:read:email,channel:read:editors," +
                                                                     "channel:read:stream_key," +
                                                                     "channel:manage:broadcast," +
                                                                     "channel:manage:videos," +
                                                                     "channel:edit:commercial," +
                                                                     "chat:edit,chat:read");
                return twitchOutputScope;
            }
        }

        /// <summary>
        /// Defaults to the resource-backed static field initialized above.
        /// </summary>
        public static string TwitchClientId
        {
            get
            {
                if (twitchClientId == null)
                    twitchClientId = StaticClass.CheckConfig<string>("TWITCHCLIENTID", "twitchclientid", TwitchClientId_QuameLixApi);

                return twitchClientId;
            }
        }

        public static string TwitchClientSecret
        {
            get
            {
                if (twitchClientSecret == null)
                    twitchClientSecret = StaticClass.CheckConfig<string>("TWITCHCLIENTSECRET", "twitchclientsecret", TwitchClientSecret_QuameLixApi);

                return twitchClientSecret;
            }
        }

        public static bool UseMixerXsAuthUrl
        {
            get
            {
                if (!useMixerXsAuthUrl.HasValue)
                    useMixerXsAuthUrl = CheckConfig<bool>("USEMIXERXSAUTHURL", "usemixerxsauthurl", true);

                return useMixerXsAuthUrl.Value;
            }
        }

        /// <summary>
        /// Comma-separated default; T is inferred as string.
        /// </summary>
        public static string MixerOutputScope
        {
            get
            {
                if (mixerOutputScope == null) mixerOutputScope = CheckConfig("MIXEROUTPUTSCOPE", "mixeroutputscope", "user:details:self,channel:details:self,channel:streamKey:self"); 

                return mixerOutputScope;
            }
        }

        public static string MixerClientId
        {
            get
            {
                if (mixerClientId == null)
                    mixerClientId = StaticClass.CheckConfig<string>("MIXERCLIENTID", "mixerclientid", BriviRa.Quamelix.AddinFramework.Properties.Resources.MixerClientId_QuameLixApplications);

                return mixerClientId;
            }
        }

        public static string MixerClientSecret
        {
            get
            {
                if (mixerClientSecret == null)
                    mixerClientSecret = StaticClass.CheckConfig<string>("MIXERCLIENTSECRET", "mixerclientsecret", BriviRa.Quamelix.AddinFramework.Properties.Resources.MixerClientSecret_QuameLixApplications);

                return mixerClientSecret;
            }
        }

        public static bool UseYTXsAuthUrl
        {
            get
            {
                if (!useYTXsAuthUrl.HasValue)
                    useYTXsAuthUrl = CheckConfig<bool>("USEYTXSAUTHURL", "useytxsauthurl", true);

                return useYTXsAuthUrl.Value;
            }
        }

        /// <summary>
        /// Default is a comma-separated list of full scope URIs; YouTubeOutputScopeList is derived
        /// from this value.
        /// </summary>
        public static string YouTubeOutputScope
        {
            get
            {
                if (youTubeOutputScope == null)
                    youTubeOutputScope = StaticClass.CheckConfig<string>("YTOUTPUTSCOPE", "ytoutputscope", "https://www.googleapis.com/auth/userinfo.email,"
                        + "https://www.googleapis.com/auth/youtube,"
                        + "https://www.googleapis.com/auth/youtube.readonly,"
                        + "https://www.googleapis.com/auth/youtube.upload,"
                        + "https://www.googleapis.com/auth/youtube.channel-memberships.creator");

                return youTubeOutputScope;
            }
        }

        /// <summary>
        /// Splits on commas only and keeps empty entries, so a trailing or doubled comma yields an
        /// empty scope and spaces stay part of an entry. It is built from YouTubeOutputScope the
        /// first time it is read, and later changes to the scope do not reach it.
        /// </summary>
        public static IEnumerable<string> YouTubeOutputScopeList
        {
            get
            {
                if (youTubeOutputScopeList == null) youTubeOutputScopeList = YouTubeOutputScope.Split(new char[] { ',' });

                return youTubeOutputScopeList;
            }
        }

        public static string YouTubeClientId
        {
            get
            {
                if (youTubeClientId == null)
                    youTubeClientId = StaticClass.CheckConfig<string>("YTCLIENTID", "ytclientid", BriviRa.Quamelix.AddinFramework.Properties.Resources.YouTubeClientId_New);

                return youTubeClientId;
            }
        }

        public static string YouTubeClientSecret
        {
            get
            {
                if (youTubeClientSecret == null)
                    youTubeClientSecret = StaticClass.CheckConfig<string>("YTCLIENTSECRET", "ytclientsecret", BriviRa.Quamelix.AddinFramework.Properties.Resources.YouTubeclientSecret_New);

                return youTubeClientSecret;
            }
        }

        public static string YouTubeApiKey
        {
            get
            {
                if (youTubeApiKey == null)
                    youTubeApiKey = StaticClass.CheckConfig<string>("YTAPIKEY", "ytapikey", BriviRa.Quamelix.AddinFramework.Properties.Resources.YouTubeApiKey);

                return youTubeApiKey;
            }
        }

        public static string YouTubeDevKey
        {
            get
            {
                if (youTubeDevKey == null)
                    youTubeDevKey = StaticClass.CheckConfig<string>("YTDEVKEY", "ytdevkey", BriviRa.Quamelix.AddinFramework.Properties.Resources.YouTubeDevKey);

                return youTubeDevKey;
            }
        }

        public static string YouTubeAppName
        {
            get
            {
                if (youTubeAppName == null)
                    youTubeAppName = StaticClass.CheckConfig<string>("YTAPPNAME", "ytappname", "QuameLix Broadcaster");

                return youTubeAppName;
            }
        }

        /// <summary>
        /// Only the startup-argument key is given; the default is an empty string.
        /// </summary>
        public static string RunAsVersion
        {
            get
            {
                if (runAsVersion == null)
                    runAsVersion = StaticClass.CheckConfig<string>("", "runasversion", "");

                return runAsVersion;
            }
        }

        /// <summary>
        /// The default pattern matches text containing "GTX " followed by a three-digit number
        /// starting with 9 or a four-digit number starting with 1, or containing "RTX". For
        /// example, "GTX 970" and "GTX 1080" match, while "GTX 760" does not.
        /// </summary>
        public static string NvencAsDefaultMatchRegex
        {
            get
            {
                if (nvencAsDefaultMatchRegex == null)
                    nvencAsDefaultMatchRegex = StaticClass.CheckConfig<string>("NVENCASDEFAULTMATCHREGEX", "nvencasdefaultmatchregex", "(GTX (9[0-9]{2}|1[0-9]{3}))|(RTX)");

                return nvencAsDefaultMatchRegex;
            }
        }

        /// <summary>
        /// Decided from the build part of the file version and cached. A string that Version cannot
        /// parse makes its constructor throw here.
        /// </summary>
        internal static bool IsDevBuild
        {
            get
            {
                if (!isDevBuild.HasValue)
                {
                    Version ver = new Version(Utils.AssemblyFileVersion);
                    // Only the last two digits of the build number matter. Build 1015 gives 10.15,
                    // a fraction of .15, so it is a dev build. Build 1012 gives .12, which is not.
                    // Build 13 gives .13, which is.
                    decimal build = ver.Build / 100m;
                    decimal left = Math.Floor(build);

                    decimal right = build - left;
                    isDevBuild = right > .12m;
                }

                return isDevBuild.Value;
            }
        }

        /// <summary>
        /// Queried once from UacHelper and cached for the rest of the process.
        /// </summary>
        public static bool CurrentProcessIsRunningAsAdmin
        {
            get
            {
                if (!currentProcessIsRunningAsAdmin.HasValue)
                    currentProcessIsRunningAsAdmin = QuameLix.CommonUtils.UacHelper.IsProcessElevated;

                return currentProcessIsRunningAsAdmin.Value;
            }
        }

        public static int MaxPresetCount { get; set; }

        /// <summary>
        /// Defaults to true and is cached after the first read.
        /// </summary>
        public static bool VceHmqBoostEnable
        {
            get
            {
                if (!vceHmqBoostEnable.HasValue)
                    vceHmqBoostEnable = CheckConfig<bool>("VCEHMQBOOSTENABLE", "vcehmqboostenable", true);

                return vceHmqBoostEnable.Value;
            }
        }

        /// <summary>
        /// The configured value, default 1, passes through the same check as the setter, so both
        /// paths obey the same rule. Once cached, it is not rechecked if AudioMode changes later.
        /// </summary>
        public static int ExperimentalAudioEngine
        {
            get
            {
                if (!experimentalAudioEngine.HasValue)
                    experimentalAudioEngine = validateExperimentalAudioEngineValue(StaticClass.CheckConfig<int>("P:EXPERIMENTAL:AUDIOENGINE", "p:experimental:audioengine", 1));

                return experimentalAudioEngine.Value;
            }
            set
            {
                experimentalAudioEngine = validateExperimentalAudioEngineValue(value);
            }
        }

        /// <summary>
        /// Keeps the value only when AudioMode is 1 and the value is 1 or 3; every other case gives
        /// 3. With AudioMode 1, an input of 1 stays 1 and an input of 2 becomes 3. With AudioMode
        /// 2, or AudioMode never set, an input of 1 becomes 3.
        /// </summary>
        private static int validateExperimentalAudioEngineValue(int value)
        {
            return audioMode == 1 && (value == 1 || value == 3) ? value : 3;
        }

        /// <summary>
        /// There is no default: reading this before any set throws InvalidOperationException,
        /// because the field starts as null.
        /// </summary>
        public static int AudioMode
        {
            get
            {
                return audioMode.Value;
            }
            set
            {
                audioMode = value;
            }
        }

        /// <summary>
        /// These getters turn null into an empty string. LatestNVHevcVer has no setter, so it keeps
        /// its initial value.
        /// </summary>
        public static string LatestNVENCVer { get { return latestNVENCVer ?? ""; } set { latestNVENCVer = value; } }
        public static string LatestNVHevcVer { get { return latestNVHevcVer ?? ""; } }
        public static string LatestNVENCAV1Ver { get { return latestNVENCAV1Ver ?? ""; } set { latestNVENCAV1Ver = value; } }

        /// <summary>
        /// True only when LatestNVENCVer is exactly "_12_1". Because latestNVENCVer starts empty,
        /// this is false until the setter assigns that value.
        /// </summary>
        public static bool IsNVENCSDK12PresetAvail { get { return "_12_1".Equals(LatestNVENCVer); } }

        /// <summary>
        /// Allows the newer presets when there is no channel or no preset list, or when the first
        /// preset is P1 to P7. "P4" passes, while "P8", "p4" and "slow" do not. Entries after the
        /// first are not checked.
        /// </summary>
        public static bool CanUseNVENC12Preset(Channel c)
        {
            return c == null || c.NVENCPresets == null || c.NVENCPresets.Count() == 0 || Regex.IsMatch(c.NVENCPresets[0], @"^P[1-7]$");
        }

        /// <summary>
        /// Initial values: the NVENC version starts empty, while the AV1 and HEVC versions start at
        /// "_12_1".
        /// </summary>
        private static string latestNVENCVer = "";
        private static string latestNVENCAV1Ver = "_12_1";
        private static string latestNVHevcVer = "_12_1";

        /// <summary>
        /// Only the startup-argument key is given; the default is an empty string.
        /// </summary>
        public static string Temp_MultiVodTrack
        {
            get
            {
                if (temp_MultiVodTrack == null)
                    temp_MultiVodTrack = CheckConfig<string>("", "multivodtrack", "");

                return temp_MultiVodTrack;
            }
        }

        /// <summary>
        /// The default is a fixed link; the value from CheckConfig is cached on the first read.
        /// </summary>
        public static string PluginAuthCallbackUrl
        {
            get
            {
                if (pluginAuthCallbackUrl == null)
                    pluginAuthCallbackUrl = CheckConfig<string>("PLUGINAUTHCBURL", "pluginauthcburl", "https://shortlink.example/bc/auth");

                return pluginAuthCallbackUrl;
            }
        }

        /// <summary>
        /// Whether sign-in pages open in the system browser (with the sign-in callback listening on
        /// this machine) instead of an embedded browser window.
        /// </summary>
        public static bool UseExternalBrowserForAuth2
        {
            // Defaults to true and is cached after the first read.
            get
            {
                if (!useExternalBrowserForAuth2.HasValue)
                    useExternalBrowserForAuth2 = CheckConfig<bool>("USEEXTERNALBROWSERFORAUTH2", "useexternalbrowserforauth2", true);

                return useExternalBrowserForAuth2.Value;
            }
        }

        /// <summary>
        /// Defaults to false; the setter replaces the cached value without consulting CustomConfig.
        /// </summary>
        public static bool UseConfigFileAsBackend
        {
            get
            {
                if (!useConfigFileAsBackend.HasValue)
                    useConfigFileAsBackend = CheckConfig<bool>("USECONFIGFILEASBACKEND", "useconfigfileasbackend", false);

                return useConfigFileAsBackend.Value;
            }
            set
            {
                useConfigFileAsBackend = value;
            }
        }

        public static string SpotifyClientId
        {
            get
            {
                if (spotifyClientId == null)
                    spotifyClientId = StaticClass.CheckConfig<string>("SPOTIFYCLIENTID", "spotifyclientid", BriviRa.Quamelix.AddinFramework.Properties.Resources.SpotifyClientId);

                return spotifyClientId;
            }
        }


        public static string SpotifyClientSecret
        {
            get
            {
                if (spotifyClientSecret == null)
                    spotifyClientSecret = StaticClass.CheckConfig<string>("SPOTIFYCLIENTSECRET", "spotifyclientsecret", BriviRa.Quamelix.AddinFramework.Properties.Resources.SpotifyClientSecret);

                return spotifyClientSecret;
            }
        }

        /// <summary>
        /// The default scope list is comma-separated.
        /// </summary>
        public static string SpotifyScope
        {
            get
            {
                if (spotifyScope == null)
                    spotifyScope = StaticClass.CheckConfig<string>("SPOTIFYSCOPE", "spotifyscope", "user-read-currently-playing,user-read-playback-state,user-modify-playback-state,streaming");

                return spotifyScope;
            }
        }

        public static string KickClientId
        {
            get
            {
                if (kickClientId == null)
                    kickClientId = StaticClass.CheckConfig<string>("KICKCLIENTID", "kickclientid", BriviRa.Quamelix.AddinFramework.Properties.Resources.KickClientId);

                return kickClientId;
            }
        }


        public static string KickClientSecret
        {
            get
            {
                if (kickClientSecret == null)
                    kickClientSecret = StaticClass.CheckConfig<string>("KICKCLIENTSECRET", "kickclientsecret", BriviRa.Quamelix.AddinFramework.Properties.Resources.KickClientSecret);

                return kickClientSecret;
            }
        }

        /// <summary>
        /// Unlike the other scope defaults here, this one separates its scopes with spaces.
        /// </summary>
        public static string KickScope
        {
            get
            {
                if (kickScope == null)
                    kickScope = StaticClass.CheckConfig<string>("KICKSCOPE", "kickscope", "user:read channel:read channel:write streamkey:read chat:write events:subscribe");

                return kickScope;
            }
        }

    }

    /// <summary>
    /// Data holder for a token with the username and storage id it belongs to; it has public fields
    /// only and no logic.
    /// </summary>
    [Serializable]
    public class XbcConfigTokenObject
    {
        public string token;

        public string username;
        public string storageId;
    }
}
