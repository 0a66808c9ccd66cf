using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Xml;
using System.Net.NetworkInformation;
using System.Threading;
using System.Management;
using System.Web;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// Raised as an operation advances. The args type carries the progress state.
    /// </summary>
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventHandlerArgs e);

    /// <summary>
    /// Configuration surface for an add-in. DisplayUpdated lets the host redraw after the add-in
    /// changes what it shows.
    /// </summary>
    public interface IAddinConfig
    {
        event EventHandler DisplayUpdated;
    }

    public delegate void UploadStartEventHandler(object sender, UploadStartEventHandlerArgs e);

    public delegate void UploadCompleteEventHandler(object sender, UploadCompleteEventHandlerArgs e);

    /// <summary>
    /// A media item offered for sharing. FileSize is read-only, so it is derived from the item
    /// rather than set by callers.
    /// </summary>
    public interface IShareItem
    {
        Guid ItemID { get; set; }
        string FileName { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        string KeyWords { get; set; }

        long FileSize { get; }

        /// <summary>
        /// Extra typed properties, keyed by string, for data the fixed fields do not cover.
        /// </summary>
        ICustomProperties<string> Custom { get; }
    }

    public enum MediaTypes { Image, Video, Audio, Stream, Folder, Other }

    /// <summary>
    /// Settings dialog contract for one channel. The write-only properties configure the dialog
    /// before ShowDialog is called.
    /// </summary>
    public interface IChannelProps
    {
        string DefaultCodec { get; set;}
        Channel Channel { get; set; }
        DialogResult ShowDialog(IWin32Window owner);
        LinkColors LinkColors { set; }
        IAddinHost Host { get; set; }
        bool HideFramerateSetting { set; }
        bool HideResolutionSetting { set; }
        void FixChannelSettings();
        /// <summary>
        /// isAdding defaults to false, so a call with only isEditing treats the channel as
        /// existing.
        /// </summary>
        void FixChannelSettings(bool isEditing, bool isAdding = false);
        BandwidthTester TestBandwidthEx(TestBandwidthDialogOptions options);
        bool SupportsAds { get; }
        String GetAdsHotkeysXml(Channel channel);
        void OnSaveChannels(SaveChannelsEventArgs e);
        void OnPostShowWidgetsOffer(bool dontShowAgain);
        bool DontShowWidgetsOffer { get; set; }
        bool StartStreamOnSave {get; set;}
        int ViewOutputsCount { get; }
    }

    /// <summary>
    /// Resolution constraints for automatic channel setup. SelectedResolutions is read-only and is
    /// the outcome of the other lists and Mode.
    /// </summary>
    public interface IAutoSetupChannel
    {
        ResolutionList ExcludedResolutions { get; set; }
        ResolutionList IncludedResolutions { get; set; }
        ResolutionList DefaultResolutions { get; set; }
        ResolutionList SelectedResolutions { get; }
        byte Mode { get; set; }
        int MaxBitrate { get; set; }
    }

    /// <summary>
    /// Services the host exposes to plug-ins: storage, dialogs, progress, bandwidth and CPU tests,
    /// broadcasting, licences and channels.
    /// </summary>
    public interface IAddinHost
    {
        int Id { get; }
        string Hash { get; }

        ShareItem ShareItem { get; set; }
        /// <summary>
        /// Per-service opaque byte storage. Each service ID has a Guid overload and a string
        /// overload.
        /// </summary>
        byte[] LoadShareServiceData(Guid serviceID);
        byte[] LoadShareServiceData(string serviceID);
        string LoadPresets(String serviceName);
        void StoreShareServiceData(Guid serviceID, byte[] data);
        void StoreShareServiceData(string serviceID, byte[] data);
        void ShowDialog(string msg);
        DialogResult ShowDialog(string message, string caption);
        DialogResult ShowDialog(string message, string caption, MessageBoxButtons buttons);
        DialogResult ShowDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult ShowDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
           MessageBoxDefaultButton defaultButtons);
        void ShowProgress(Guid guid, int percentage, string filename);
        void HideProgress();

        void SaveToClipboard(string msg);  // call only from UI thread (usually dialog), should not be called from StartStream thread
        string UserEmail { get; }
        string LocalizationPath { get; }
        ResolutionList SelectedResolutions { set; get; }
        ResolutionList AllResolutions { set; get; }
        /// <summary>
        /// Bandwidth test variants. Later numbered overloads add a DialogResult, a parent form,
        /// progress callbacks and dialog options. Results arrive through the success and failure
        /// callbacks.
        /// </summary>
        void TestBandwidth(Channel channel, Action<TestBandwidthEventArgs> testBwSuccess, Action<TestBandwidthEventArgs> testBwFailure);
        DialogResult TestBandwidth2(Channel channel, Action<TestBandwidthEventArgs> testBwSuccess, Action<TestBandwidthEventArgs> testBwFailure);
        DialogResult TestBandwidth2(Channel channel, Action<TestBandwidthEventArgs> testBwSuccess, Action<TestBandwidthEventArgs> testBwFailure, Form parentForm);
        DialogResult TestBandwidth3(Channel channel, Action<TestBandwidthEventArgs> onTestBandwidthSuccess, Action<TestBandwidthEventArgs> onTestBandwidthFailure, Action<TestBandwidthProgressEventArgs> onTestBandwidthProgressChanged);
        DialogResult TestBandwidth3(Channel channel, Action<TestBandwidthEventArgs> onTestBandwidthSuccess, Action<TestBandwidthEventArgs> onTestBandwidthFailure, Action<TestBandwidthProgressEventArgs> onTestBandwidthProgressChanged, TestBandwidthDialogOptions testBandwidthDialogOptions);
        bool IsStreaming(String channelName);
        DialogResult ShowPrompt(string titleText, string dialogName);
        /// <summary>
        /// Converts between bitrate and frame size, in opposite directions. Use the pair when
        /// matching a resolution to a bitrate.
        /// </summary>
        long GetMaxPixelsByDataRate(int dataRate);
        int GetMaxDataRateByPixels(int totalPixels);
        void ShowGrowlNotification(string message, string title, String icon);
        /// <summary>
        /// optionalProperty marks whether a missing key is acceptable to the caller.
        /// </summary>
        T GetMetaInfo<T>(String propKey, bool optionalProperty);
        void SetMaxFileSize(double bytes);
        double GetMaxFileSize();
        bool EnableVBRforHW { get; }

        bool IsHwEncoderAvailable(string deviceName);
        bool IsHwEncoderAvailable(string deviceName, out string[] encoderNames);

        bool IsQS2ExtEncoderLowPowerSupported { get; }

        bool IsAV1EncoderLowPowerSupported { get; }

        Action<string, string, string> TestBwOnBandwidthUsage { get; set; }
        Action<string, string, string> TestBwOnRtmpCmdRecv { get; set; }
        Action<string, string, string> TestBwOnEvent { get; set; }

        bool HasPremiumLicense();
        bool HasLicense();
        [Obsolete("Use CallFunction2")]
        bool CallFunction(string functionName, params object[] parameters);
        object CallFunction2(string functionName, params object[] parameters);
        WinSPR GetWeiScore();
        string GetProperty(string propName);
        void StartBroadcast(StartStreamArgs args, Action<string, string, string> onBandwidthUsage, Action<string, string, string> onRtmpCmdRecv, Action<string, string, string> onEvent);
        /// <summary>
        /// Both counts are returned through out parameters for the named stream.
        /// </summary>
        void GetStreamDropInfo(string name, out int dropped, out int notdropped);
        void StopBroadcast(String name);
        void StartBroadcast(StartStreamArgs args);
        void StartBWTest(StartStreamArgs ssa, Action<string> onRtmpCmdRecvEventHandler);
        /// <summary>
        /// Every timing argument is in milliseconds. The two handlers are optional and default to
        /// null.
        /// </summary>
        BWTestResult StartBWTest(Channel channel, int connPollMs, int connTimeoutMs, int testPollMs, int testDurationMs, BWTConnectionHandler onConnection=null, BWTestingHandler onTesting=null);
        void StopBWTest();
        void GetBWStats(out long LastRecvBandwidth, out long LastSendBandwidth, out long AvgRecvBandwidth, out long AvgSendBandwidth);
        bool UseNewBWTest();

        /// <summary>
        /// Allow is returned by /api/config/GetFinalLicense
        /// GetFinalLicense in turn calls GetStreamingLicense wrapped in a try-catch block, so 
        /// Allow serves no purpose
        /// </summary>
        bool AllowCustomNIC { get; set; }
        /// <summary>
        /// Auto is not returned, so all licenses implicitly has auto set to true
        /// </summary>
        bool AutoSelectNIC { get; set; }

        /// <summary>
        /// deleteOnlyOne defaults to true, so by default a single match is removed.
        /// </summary>
        bool DeleteChannel(Channel channel, bool deleteOnlyOne = true);
        bool DeleteChannel(String channelName, String serviceName, bool deleteOnlyOne = true);
        ChannelList GetCurrentChannelList(Channel channel);
        ChannelList GetCurrentChannelList(String channelName, String serviceName);
        CpuTestResult DoCpuTest(int totalTestSamples, CpuTestHandler onTesting=null);
        /// <summary>
        /// Nullable result, so a missing capability can be told apart from a value of zero.
        /// </summary>
        int? GetCodecCapValue(String codecName, int index, String capName);
    }

    // Misc interface wrappers...
    public interface IFileSystem
    {
        /// <summary>
        /// Settings are looked up by a Guid and a setting name.
        /// </summary>
        string GetSettings(Guid guid, string setting);
        void   SetSettings(Guid guid, string setting, string value);
        bool   IsLoggedIn();
        bool   Activate(string setting);
    }

    // Misc interface wrappers...
    //Note: Why does this interface exist
    public interface IAuth
    {
        /// <summary>
        /// Please update PromptLogin in QuameLixPluginFramework.cxx if the properties change.
        /// </summary>
        string Username { get; set; }
        string Password { get; set; }
        string StreamChannel { get; set; }
        string ShareLink { get; set; }
        string ConfigFile { get; }
        string DefaultConfigFile { get; }
        string ApiDomain { get; }
        string HomeDomain { get; }
        SynchronizationContext Context { get; set; }

        XmlDocument GetXmlConfig();
        XmlDocument GetXmlConfig(string nodePath);
        XmlDocument GetXmlConfigDefault();
        XmlDocument GetXmlConfigDefault(string nodePath);
        string      GetConfig(string nodePath, string attributeName, string defaultValue);
        /// <summary>
        /// getInnerText defaults to false.
        /// </summary>
        string GetConfig(string nodePath, bool getInnerText = false);
        void        SetConfig(string nodePath, string attributeName, string value);
        void        SetRtmp2ChFromConfigFile(Channel channel);

        bool        CheckRtmp();
        bool        CheckRtmp(StartStreamArgs streamArgs);
        /// <summary>
        /// Async variants of the RTMP check. The overloads with timeoutMs take the limit in
        /// milliseconds. BeginCheckRtmp results are finished with EndCheckRtmp.
        /// </summary>
        IAsyncResult CheckRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs);
        IAsyncResult CheckRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs, int timeoutMs);
        IAsyncResult BeginCheckRtmp();
        IAsyncResult BeginCheckRtmp(AsyncCallback callback, StartStreamArgs streamArgs);
        bool        EndCheckRtmp(IAsyncResult asyncResult);

        /// <summary>
        /// Returns success, with the URL and stream name as out parameters.
        /// </summary>
        bool GetRtmp(out string rtmpUrl, out string streamName);
        bool GetRtmp(StartStreamArgs streamArgs);
        IAsyncResult GetRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs);
        IAsyncResult GetRtmpAsync(AsyncCallback callback, StartStreamArgs streamArgs, int timeoutMs);
        /// <summary>
        /// Finish with EndGetRtmp.
        /// </summary>
        IAsyncResult BeginGetRtmp(AsyncCallback callback, StartStreamArgs streamArgs);
        bool EndGetRtmp(IAsyncResult asyncResult);

        Dictionary<string, string> GetChannels();
        Dictionary<string, string> GetRtmpTargets();

        ResolutionList GetSupportedResolutions(string codecName);
        List<decimal> GetSupportedFramerates(string codecKey);
        string GetSupportedFrameratesDesc(string codecKey);
        Dictionary<string, decimal> GetSupportedFramerates2(string codecKey);
        /// <summary>
        /// warnOnly is set by the callee through an out parameter.
        /// </summary>
        Dictionary<string, decimal> GetSupportedFramerates3(string codecKey, out bool warnOnly);
        int GetMaxEncode(string codecKey);

        bool IsAutoSelectLocation(StartStreamArgs streamArgs);
        /// <summary>
        /// The result is delivered to asyncCallback. The overload with elapseCallback also reports
        /// when the search runs out of time.
        /// </summary>
        void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs streamArgs);
        void GetBestLocationAsync(Action<StartStreamArgs> asyncCallback, StartStreamArgs streamArgs, Action<StartStreamArgs> elapseCallback);
        void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs);
        void OnGetBestLocation(PingThread.GetBestLocationArgs gbla);
        void OnGetBestLocationElapsed(StartStreamArgs streamArgs);
        /// <summary>
        /// Takes the args by ref, so the callee may replace the caller's instance.
        /// </summary>
        void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs);

        void CustomAuth(string rtmpCmd, string channelId, Channel channel);
        bool ShowAds(Channel channel, ushort length);
        bool ShowAds(Channel channel, ushort length, IStreamStat streamStat);
        /// <summary>
        /// length is passed by ref, so the callee may change the ad length the caller sees. The
        /// triggerName overloads return it as an out value.
        /// </summary>
        bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat);
        bool ShowAds(Channel channel, string triggerName, out ushort length);
        bool ShowAds(Channel channel, string triggerName, out ushort length, IStreamStat streamStat);
        void OnBeforeStreamStop(StartStreamArgs streamArgs);
        void OnAfterStreamStop(StartStreamArgs streamArgs);

        /// <summary>
        /// Gets access token and token expiry date, used for ad posting
        /// </summary>
        /// <returns></returns>
        Classes.SocialInfo GetTokenDetails();
        /// <summary>
        /// Gets access token and token expiry date, used for ad posting
        /// </summary>
        /// <returns>
        /// {"Message": string, "AccessToken": string, "ExpireDate": double}
        /// </returns>
        string GetTokenDetails2();
        /// <summary>
        /// Retrieves AC token (exchanged from authcode) info that was sent to quamelix
        /// </summary>
        /// <param name="id"> Login service to get token info for</param>
        /// <returns></returns>
        string GetTokenDetails3(string id);
        /// <summary>
        /// Exchanges authcode to actual AC token that can be used to get ODBM 
        /// and other quamelix information
        /// </summary>
        /// <returns>
        /// {"Message": string, "Account":Account, "Info": {"access_token":string, "expires_in":double}
        /// </returns>
        string ExchangeOAuthCodeToToken(string code);
    }

    /// <summary>
    /// Viewer statistics for a live stream. Check SupportViewerCount before relying on Viewers.
    /// </summary>
    public interface IStreamStat
    {
        bool SupportViewerCount { get; }
        int Viewers { get; }
        void Start();
        void Stop();
        bool HideViewerCount { get; set; }
    }

    /// <summary>
    /// Internal contract, so it is visible only inside this assembly.
    /// </summary>
    internal interface IRebroadcaster
    {
        /// <summary>
        /// Raised after ChannelList is comitted (See property ChannelList)
        /// </summary>
        event ChannelsChangedHandler ChannelsChanged;
        /// <summary>
        /// Rebroadcasters commits changes made to ChannelList after computing changes. This action may be costly depending 
        /// on which services we are using as their API limits last posts retrieval.
        /// </summary>
        ChannelList ChannelList { get; set; }
    }

    /// <summary>
    /// A plug-in's social channel, bound to the host and to a channel.
    /// </summary>
    public interface ISocialChannel
    {
        /// <summary>
        /// Provides callback for setting properties in Host, which holds a ShareItem
        /// </summary>
        IAddinHost Host { get; set; }
        Channel Channel { get; set; }
        string ChannelLink { get; set; }
        string ServiceName { get; }
        string Description { get; set; }
        Guid ServiceId { get; }
        List<ResourceManager> ResMgrs { get; }
        string AnnounceText { get; }
        /// <summary>
        /// We need SocialPlugins to have a 64x64 icon for SocialChannelList control; however, we 
        /// also need to retain the 32x32, resource manager seems to alternate between returning 64x64
        /// and 32x32 based on the DPI scale factor.
        /// </summary>
        /// <returns>a 32x32 icon</returns>
        Bitmap GetSocialButtonImage32x32();
        /// <summary>
        /// Forces updateDirtyChannel to run; probably not needed anymore.
        /// </summary>
        /// <returns>Always returns true</returns>
        bool UpdateChannel();

        /// <summary>
        /// Forces destructor for all the strings
        /// </summary>
        void UnloadResourceManager();
        void Dispose();
        Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName);

        /// <summary>
        /// Invoked with the channel once authorization succeeds.
        /// </summary>
        Action<Channel> OnAuthorized { get; set; }
    }

    /// <summary>
    /// A social network plug-in with a configuration UI, announcement actions and authorization
    /// events.
    /// </summary>
    public interface ISocialNetwork
    {
        Control CreateSocialConfigurationGUI(Channel channel);
        /// <summary>
        /// Gets or sets the social button's description text (which is displayed below the social button name).
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Gets a 32 x 32 image depicting the social button for the social network.
        /// This image is displayed next to the social button name on all STV GUI layouts.
        /// </summary>
        Bitmap GetSocialButtonImage32x32();
        /// <summary>
        /// Gets the text that appears within the social button.
        /// </summary>
        string GetSocialButtonText();
        /// <summary>
        /// Gets the social network's service ID.  This GUID is registered with QuameLix to identify the social network.
        /// </summary>
        Guid ServiceID { get; }
        /// <summary>
        /// Called when the user wants to announce that his stream went live on the social network, for example by posting a link to
        /// his channel on the social network.  This method is called by the STV alert form after the user clicks on "Send".
        /// </summary>
        string AnnounceText { get; }

        /// <summary>
        /// Gets or sets a link to the social network channel, for example http://www.youtube.com/user/test.
        /// </summary>
        string ChannelLink { get; set; }
        /// <summary>
        /// Gets the resource manager that contains localized strings and images for the social network.
        /// </summary>
        ResourceManager ResourceManager { get; }

        List<ResourceManager> ResMgrs { get; }
        void AnnounceButtonClick(Object sender, EventArgs e);
        void CloseButtonClick(Object sender, EventArgs e);
        void OnActivate(IAddinHost addinHost);
        void Dispose();
        event EventHandler OnAuthorized;
        /// <summary>
        /// Raised when a previously granted authorization is withdrawn.
        /// </summary>
        event EventHandler OnAuthorizationRevoked;
    }

    /// <summary>
    /// Explicit values from 1 upward, so default(Light) is 0 and matches no named member.
    /// </summary>
    public enum Light { Red = 1, Yellow = 2, Green = 3 }

    /// <summary>
    /// Thin user32 P/Invoke wrappers for finding and raising an existing window. The constants are
    /// the Win32 values for showing a window, the system-command message and its restore command.
    /// </summary>
    public static class UnmanagedMethods
    {
        /// <summary>
        /// Passed as nCmdShow to ShowWindow to show the window at its current size and position.
        /// </summary>
        internal const int SW_SHOW = 5;
        internal const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Sent as the wParam of WM_SYSCOMMAND to restore a minimized window. IsIconic reports
        /// whether one is needed.
        /// </summary>
        internal const int SC_RESTORE = 0xF120;

        /// <summary>
        /// Only a nonzero/zero result is marshalled to bool. No SetLastError is requested, so
        /// Marshal.GetLastWin32Error holds nothing useful after these calls.
        /// </summary>
        [DllImport("user32", EntryPoint = "IsWindowVisible")]
        internal static extern bool
            IsWindowVisible(IntPtr hwnd);
        [DllImport("user32", EntryPoint = "ShowWindow")]
        internal static extern int ShowWindow(IntPtr hwnd, int nCmdShow);
        [DllImport("user32", EntryPoint = "IsIconic")]
        internal static extern bool IsIconic(IntPtr hwnd);
        [DllImport("user32", EntryPoint = "SendMessage")]
        internal static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        internal static extern int SetForegroundWindow(IntPtr hwnd);
    }

    /// <summary>
    /// Typed property bags keyed by TKey. SortedDictionary keeps each bag ordered by key.
    /// </summary>
    public interface ICustomProperties<TKey>
    {
        SortedDictionary<TKey, String> StringProperties { get; }
        SortedDictionary<TKey, Int32> IntegerProperties { get; }
        SortedDictionary<TKey, DateTime> DateTimeProperties { get; }
        SortedDictionary<TKey, Guid> GuidProperties { get; }
        SortedDictionary<TKey, double> DoubleProperties { get; }
        SortedDictionary<TKey, byte[]> DataProperties { get; }
        SortedDictionary<TKey, Int64> LongProperties { get; }

        String GetStringProperty(TKey propKey);
        void SetStringProperty(TKey propKey, String value);
        Int32 GetIntegerProperty(TKey propKey);
        void SetIntegerProperty(TKey propKey, Int32 value);
        Int64 GetLongProperty(TKey propKey);
        void SetLongProperty(TKey propKey, Int64 value);
        DateTime GetDateTimeProperty(TKey propKey);
        void SetDateTimeProperty(TKey propKey, DateTime value);
        Guid GetGuidProperty(TKey propKey);
        void SetGuidProperty(TKey propKey, Guid value);
        double GetDoubleProperty(TKey propKey);
        void SetDoubleProperty(TKey propKey, double value);
        byte[] GetDataProperty(TKey propKey);
        void SetDataProperty(TKey propKey, byte[] value);
    }

    /// <summary>
    /// Native window style bits, widened to uint because WS_POPUP sets the top bit and would not
    /// fit a signed int.
    /// </summary>
    [Flags]
    public enum WindowStyleFlags : uint
    {
        /// <summary>
        /// Zero, so a HasFlag test for it always succeeds. Test for it by comparing the whole value
        /// with zero instead.
        /// </summary>
        WS_OVERLAPPED = 0x00000000,
        WS_POPUP = 0x80000000,
        WS_CHILD = 0x40000000,
        WS_MINIMIZE = 0x20000000,
        WS_VISIBLE = 0x10000000,
        WS_DISABLED = 0x08000000,
        WS_CLIPSIBLINGS = 0x04000000,
        WS_CLIPCHILDREN = 0x02000000,
        WS_MAXIMIZE = 0x01000000,
        WS_BORDER = 0x00800000,
        WS_DLGFRAME = 0x00400000,
        WS_VSCROLL = 0x00200000,
        WS_HSCROLL = 0x00100000,
        WS_SYSMENU = 0x00080000,
        WS_THICKFRAME = 0x00040000,
        WS_GROUP = 0x00020000,
        WS_TABSTOP = 0x00010000,
        /// <summary>
        /// Shares its bit with WS_GROUP, so a value holding one of the two also reports the other.
        /// ToString and HasFlag cannot tell them apart.
        /// </summary>
        WS_MINIMIZEBOX = 0x00020000,
        /// <summary>
        /// Shares its bit with WS_TABSTOP, with the same ambiguity as the minimize box and group
        /// pair.
        /// </summary>
        WS_MAXIMIZEBOX = 0x00010000,
        /// <summary>
        /// Alias of WS_THICKFRAME. Both names give the same bit.
        /// </summary>
        WS_SIZEBOX = WS_THICKFRAME

    }
}

namespace BriviRa.Quamelix.AddinFramework.Classes
{
    /// <summary>
    /// NotInstalled is -1, so ordering on the numeric values puts it before Optional and Forced.
    /// </summary>
    public enum UpdateType { NotInstalled = -1, Optional = 0, Forced = 1 }
    public enum PluginTypes { Source, Broadcast, Extension, Normal = Source }
}
