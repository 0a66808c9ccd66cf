/*
 * Shows a browser-hosted pre-stream dialog for a YouTube broadcast and hands back what the user
 * chose. The constructor takes the parent form's OAuth client and host, and Init sizes the form,
 * stores the start arguments and navigates. On the first page load, OnLoadEnd sends the language
 * file and then a JSON payload. The payload holds the category list and a list of events: one
 * built from this form's properties, then the default, upcoming and active broadcasts fetched from
 * the API. Calls from the page arrive in ProcessJSCall, which fills the fields and closes the form
 * with OK or Cancel; the caller then reads the results through the properties.
 */
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;
using Api;
using BriviRa.Quamelix.AddinFramework;
using static Google.Apis.YouTube.v3.LiveBroadcastsResource.ListRequest;
using frmMessageBox = QuameLix.ControlLibrary.frmMessageBox;
using StaticClass = BriviRa.Quamelix.AddinFramework.Classes.StaticClass;
using Localizer = QuameLix.Localization.Localize.Localizer;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace YouTubeLive
{
    public sealed class StreamPopup2 : CefForm
    {
        /// <summary>
        /// Stored by Init. The close-dialog and start-broadcast handlers write its Cancel flag, so
        /// Init must run before the page can post either call.
        /// </summary>
        private StartStreamArgs args;
        private frmYouTubeLive _parent;
        private oAuthYouTubeLive _auth;
        private IAddinHost _host;
        /// <summary>
        /// Read from the host's "GetMixerRect" when the form is built and passed on each time the
        /// form is recentered.
        /// </summary>
        private Rectangle _parentRect;
        /// <summary>
        /// Rebuilt by OnLoadEnd on the first load and serialized as the payload of
        /// show-prestream-dialog.
        /// </summary>
        public PreBroadcastParams _pbparams;
        /// <summary>
        /// Stays true until the timer callback runs; after that OnLoadEnd returns early, so later
        /// page loads do not resend the language file or the event list.
        /// </summary>
        internal bool firstLoadEnd = true;
        private System.Threading.Timer firstLoadDelayTimer;
        /// <summary>
        /// Nothing in this class sets it to false, so SetInitSize always goes through the base
        /// implementation.
        /// </summary>
        private bool doScaling = true;
        #region streampopup variables
        /// <summary>
        /// Filled from the page's start-broadcast query string. Before Init the caller can set most
        /// of them through the properties, and LoadBroadcastEvents copies them into the first event
        /// the page receives.
        /// </summary>
        private string id = string.Empty;
        private string title = string.Empty;
        private string description = string.Empty;
        private string tags = string.Empty;
        private string category = string.Empty;
        private string privacy = string.Empty;
        private string latencyPreference = string.Empty;
        private string dateStart = string.Empty;
        private string dateEnd = string.Empty;

        private bool enableDvr = false;
        private bool useBackupServer = false;
        private bool enable360Video = false;
        private bool manualTransition = false;
        /// <summary>
        /// Parsed from dateEnd as local time. When parsing fails, TryParse leaves DateTime.MinValue
        /// here.
        /// </summary>
        private DateTime dateEnd2;
        private double durationHour;
        private double durationMin;
        #endregion

        public StreamPopup2(){
            InitializeComponent();
        }

        /// <summary>
        /// The parent must be a frmYouTubeLive: the `as` cast gives null for any other type, and
        /// reading its oauth then throws. The mixer rectangle is unboxed straight from the host
        /// call.
        /// </summary>
        public StreamPopup2(string url, ChannelProps parent) : this(){
            _url = url;
            _parent = parent as frmYouTubeLive;
            _auth = _parent.oauth;
            _host = parent.Host;
            _parentRect = (Rectangle)_host.CallFunction2("GetMixerRect");

            DevDebug = StaticClass.DevDebug;
        }

        /// <summary>
        /// Centers the form over its Owner with the control-library helper. It is called from the
        /// first-load timer and after each page-driven resize.
        /// </summary>
        public void CenterToArea(Rectangle area){
            QuameLix.ControlLibrary.Utils.CenterToOwner(Owner, this);
        }

        /// <summary>
        /// Sets a 605 by 445 client area before navigating, so the page first loads at that size.
        /// </summary>
        internal void Init(StartStreamArgs args){
            SetInitSize(605, 445);
            this.args = args;

            Navigate();
        }

        /// <summary>
        /// When doScaling is set, sizing goes through the CefForm base; otherwise the client area
        /// is set to the exact size given.
        /// </summary>
        public override void SetInitSize(int clientWidth, int clientHeight)
        {
            if (doScaling)
            {
                base.SetInitSize(clientWidth, clientHeight);
            }
            else
            {
                ClientSize = new Size(clientWidth, clientHeight);
            }
        }

        /// <summary>
        /// Runs on every page load, but only the first one goes past the guard. The language file
        /// is sent as a URL-escaped query string whose name is prestream_dialog_chrome and whose
        /// code is the current JS culture.
        /// </summary>
        protected override void OnLoadEnd(Overlay o, string url){
            base.OnLoadEnd(o, url);

            if (!firstLoadEnd)
                return;

            string dialogName = "prestream_dialog_chrome";
            string langCode = Localizer.CultureJS;

            string langFile = (string)_parent.Host.CallFunction2("getlanguage", dialogName, langCode);

            ProcessJSCallback("set-language-file", $"value={Utils.SafeEscapeDataString(langFile)}&name={Utils.SafeEscapeDataString(dialogName)}&code={Utils.SafeEscapeDataString(langCode)}", DevDebug);

            _pbparams = new PreBroadcastParams();
            _pbparams.service = "youtube";
            _pbparams.hasDelay = HasDelay;
            // Starts as an empty list so the serialized payload has a category array even when no
            // categories are loaded.
            _pbparams.categories = new List<Category>();
            // The result always holds at least the event built from the properties, so the Count
            // check passes and index 0 below exists.
            var liveEvents = LoadBroadcastEvents();
            if (liveEvents.Count > 0)
                _pbparams.liveEvents = liveEvents;

            // Copying into a SortedDictionary orders the categories by their title key. Each value
            // is parsed as the numeric id, and a null value becomes 0; for example the pair
            // "Gaming" and "20" gives id 20 with title Gaming. A value that is not numeric makes
            // int.Parse throw.
            var categories = new SortedDictionary<string, string>(_auth.YTCategories);
            if (categories != null && categories.Count > 0)
            {
                _pbparams.categories = categories.Select(c => new Category
                {
                    id = int.Parse(c.Value ?? "0"),
                    title = c.Key
                }).ToList();
            }

            // The first event is built from raw property values. Its title and description get
            // newlines turned into a literal backslash-n and quotes backslash-escaped before URL
            // escaping, the same kind of encoding LoadFromLiveBroadcast gives the fetched
            // broadcasts.
            LiveEvent defaultEvent = _pbparams.liveEvents[0];
            defaultEvent.title = string.IsNullOrEmpty(defaultEvent.title) ? "" : Utils.SafeEscapeDataString(defaultEvent.title.Replace("\n", "\\n").Replace("\"", "\\\"").Replace("\\u", "\\u"));
            defaultEvent.description = string.IsNullOrEmpty(defaultEvent.description) ? "" : Utils.SafeEscapeDataString(defaultEvent.description.Replace("\n", "\\n").Replace("\"", "\\\"").Replace("\\u", "\\u"));
            // JavaScriptSerializer writes the public members of PreBroadcastParams as JSON, and
            // the page receives that JSON as the show-prestream-dialog argument.
            string parameters = new JavaScriptSerializer().Serialize(_pbparams);
            ProcessJSCallback("show-prestream-dialog", parameters);

            // A one-shot System.Threading.Timer: it fires once after 200 ms on a pool thread and
            // never repeats.
            firstLoadDelayTimer = new System.Threading.Timer(firstLoadDelayTimerCallback, null, 200, Timeout.Infinite);
        }

        /// <summary>
        /// Recenters the form, marks the first load as done, then disposes and clears the timer so
        /// it runs only once.
        /// </summary>
        private void firstLoadDelayTimerCallback(Object state)
        {
            CenterToArea(_parentRect);
            firstLoadEnd = false;             
            firstLoadDelayTimer.Dispose();
            firstLoadDelayTimer = null;
        }

        /// <summary>
        /// Cached for every instance. The first read of LiveAgeDays gets it from config, with 365
        /// as the default, and later reads reuse that value.
        /// </summary>
        private static float? liveAgeDays;
        internal static float LiveAgeDays
        {
            get
            {
                if (liveAgeDays == null)
                    liveAgeDays = StaticClass.CheckConfig("LISTLIVEAGEDAYS", "listliveagedays", 365f);

                return liveAgeDays.Value;
            }
        }

        /// <summary>
        /// Builds one page event from an API broadcast through a BroadcastObject wrapper. Text
        /// fields are JavaScript-string-encoded and then URL-escaped. In the tags, '%' becomes
        /// '%25' between those two steps.
        /// </summary>
        private LiveEvent LoadFromLiveBroadcast(LiveBroadcast liveObject, DateTime? dtStart = null){
            var bco = new BroadcastObject(liveObject, _auth.YTClient);
            var curBroadcast = bco.Broadcast;

            var curSnippet = curBroadcast.Snippet;
            var curStatus = curBroadcast.Status;
            var curDetails = curBroadcast.ContentDetails;

            string newId = curBroadcast.Id;
            string newTitle = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(curSnippet.Title));
            string newDescription = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(curSnippet.Description));
            string newTags = Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(bco.Tags).Replace("%", "%25"));
            // When the API leaves EnableDvr unset, the event reports DVR as on.
            bool dvrEnabled = curDetails.EnableDvr ?? true;
            bool isDefault = false;
            // Null when no start is passed in, which is the case for the default and active
            // broadcasts.
            string str_dtStart = dtStart?.ToString("yyyy/MM/dd HH:mm:ss");
            // A raw end time with no zone is read as UTC. Without AdjustToUniversal, TryParse
            // returns it converted to local time, so dateEnd shows local time, or null when it is
            // missing or cannot be parsed.
            var tryParse = DateTime.TryParse(curSnippet.ScheduledEndTimeRaw, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal, out DateTime dtEnd);
            string str_dtEnd = tryParse ? dtEnd.ToString("yyyy/MM/dd HH:mm:ss") : null;
            _ = curDetails.RecordFromStart.GetValueOrDefault();
            // isDefault is always false at this point, so the flag is true only when the monitor
            // stream is enabled and the broadcast's lifecycle status is not "live".
            bool manualTransition = !isDefault && curDetails.MonitorStream.EnableMonitorStream == true && curStatus.LifeCycleStatus != "live";

            var ae = new LiveEvent();
            try
            {
                // 360 video is on only for projection "360"; a missing projection counts as
                // rectangular. useBackupServer comes from this form, not from the broadcast. For
                // ingestion, a broadcast reporting rtmp takes the form's IngestionType unless that
                // is "srt": form "hls" gives "hls", form "srt" gives "rtmp", and a broadcast
                // reporting "hls" stays "hls".
                ae = new LiveEvent
                {
                    id = newId,
                    title = newTitle,
                    description = newDescription,
                    tags = newTags,
                    dateStart = str_dtStart,
                    dateEnd = str_dtEnd,
                    enable360video = (string.IsNullOrEmpty(curDetails.Projection) ? "rectangular" : curDetails.Projection) == "360",
                    latencyPreference = curDetails.LatencyPreference,
                    enableDvr = dvrEnabled,
                    useBackupServer = useBackupServer,
                    manualTransition = manualTransition,
                    category = bco.Category,
                    privacy = curStatus.PrivacyStatus,
                    @default = isDefault,
                    ingestionType = bco.IngestionType == "rtmp" && IngestionType != "srt" ? IngestionType : bco.IngestionType,
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ae;
        }

        /// <summary>
        /// The list is built in this order: the event from the properties, the default broadcast
        /// when YoutubeListDefaultStream is set, upcoming broadcasts within LiveAgeDays, then
        /// active broadcasts. If one of the three list calls throws, the error is logged and only
        /// that group is missing.
        /// </summary>
        private List<LiveEvent> LoadBroadcastEvents()
        {
            var result = new List<LiveEvent>();
            Stopwatch sw = null;
            result.Add(new LiveEvent
            {
                category = Category,
                description = Description,
                enable360video = Enable360Video,
                enableDvr = EnableDvr,
                latencyPreference = LatencyPreference,
                manualTransition = ManualTransition,
                privacy = Privacy,
                tags = Tags,
                title = Title,
                useBackupServer = UseBackupServer,
                ingestionType = IngestionType,
                endStreamEvent = AutoEndLive
            });

            // The stopwatch exists only when API timing is logged; otherwise watchApiCall receives
            // null.
            if (oAuthYouTubeLive.LogApiTimes)
                sw = new Stopwatch();

            LiveBroadcast defaultBroadcast = null;
            if (frmYouTubeLive.YoutubeListDefaultStream)
            {
                try
                {
                    oAuthYouTubeLive.watchApiCall(sw, "GetDefaultLiveBroadcast", () => defaultBroadcast = _auth.YTClient.GetDefaultLiveBroadcast());

                }
                catch (Exception e)
                {
                    Utils.LogException(e, "", "", "retry later");
                }
            }

            IEnumerable<LiveBroadcast> upcomingBroadcasts = null;
            try {
                oAuthYouTubeLive.watchApiCall(sw, "GetLiveBroadcasts (upcoming)", () => upcomingBroadcasts = _auth.YTClient.GetLiveBroadcasts(BroadcastStatusEnum.Upcoming));
            }
            catch (Exception e)
            {
                Utils.LogException(e, "", "", "retry later");
            }

            IEnumerable<LiveBroadcast> activeBroadcasts = null;
            try
            {
                oAuthYouTubeLive.watchApiCall(sw, "GetLiveBroadcasts (active)", () => activeBroadcasts = _auth.YTClient.GetLiveBroadcasts(BroadcastStatusEnum.Active));
            }
            catch (Exception e)
            {
                Utils.LogException(e, "", "", "retry later");
            }

            if (defaultBroadcast != null) {
                var curBroadcast = defaultBroadcast;
                if (curBroadcast.Snippet != null) {
                    LiveEvent ae = LoadFromLiveBroadcast(curBroadcast);
                    result.Add(ae);
                }
            }

            // Local time. The parsed API dates are also local after TryParse, because
            // AssumeUniversal converts them, so the day differences below compare like with like.
            var curDateTime = DateTime.Now;

            if (upcomingBroadcasts != null)
            {
                foreach (LiveBroadcast curBroadcast in upcomingBroadcasts)
                {
                    var curSnippet = curBroadcast.Snippet;
                    // Upcoming broadcasts without a snippet, or with a missing or unparsable
                    // publish date, are skipped.
                    if (curSnippet == null || 
                        string.IsNullOrEmpty(curSnippet.PublishedAtRaw) ||
                        !DateTime.TryParse(curSnippet.PublishedAtRaw, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal, out var parsedEventDate))
                        continue;

                    //check the scheduled start date for QUERIED events. On the other hand, if an event was created for rapid use i.e. eventDateTime == null
                    //then just check publish date before deciding whether to add it to the event list
                    bool formalDate = !string.IsNullOrEmpty(curSnippet.ScheduledStartTimeRaw); //event has a set datetime for when it's supposed to happen???
                    // With the default of 365 days, a scheduled start 400 days ago drops the
                    // event, while one 10 days ago or in the future keeps it.
                    bool? formalDateParseResult = null;
                    DateTime? eventDate = null;
                    if (formalDate) //event has a set datetime for when it's supposed to happen???
                    {
                        formalDateParseResult = DateTime.TryParse(curSnippet.ScheduledStartTimeRaw, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal, out DateTime parsedFormalDate);
                        if (formalDateParseResult == true && (curDateTime - parsedFormalDate).TotalDays > LiveAgeDays)
                            continue; //event is too old, then continue
                        eventDate = parsedFormalDate;
                    }
                    else
                    {
                        // An unscheduled broadcast published too long ago gets a second chance
                        // through the publish date of its bound stream. For example, a broadcast
                        // published 500 days ago whose stream was published 3 days ago is kept,
                        // dated by the stream.
                        if ((curDateTime - parsedEventDate).TotalDays > LiveAgeDays) { //published event is too old, then continue
                            // An exception from this call is logged and the event is left out.
                            try
                            {
                                // This call is not timed through watchApiCall. A null result or a
                                // first stream that is missing or unparsable drops the event.
                                var streamInfo = _auth.YTClient.GetLiveStreams(new[] { curBroadcast.ContentDetails.BoundStreamId });
                                if (streamInfo == null) continue;
                                var curStream = streamInfo.ElementAtOrDefault(0);
                                if (curStream == null || !DateTime.TryParse(curStream.Snippet.PublishedAtRaw, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal, out parsedEventDate))
                                    continue;
                            }
                            catch (Exception e)
                            {
                                Utils.LogException(e, "", "", "retry later");
                                continue;
                            }

                            if ((curDateTime - parsedEventDate).TotalDays > LiveAgeDays)
                                continue;
                        }
                        // Either the broadcast's publish date or, on the second-chance path, the
                        // bound stream's publish date.
                        eventDate = parsedEventDate;
                    }

                    LiveEvent ae = LoadFromLiveBroadcast(curBroadcast, eventDate);
                    // Tells the page whether the event has a scheduled start time.
                    ae.scheduled = formalDate;
                    result.Add(ae);
                }
            }

            // Active broadcasts are not age-filtered; they are added with no start date and marked
            // unscheduled.
            if (activeBroadcasts != null) {
                foreach (LiveBroadcast curBroadcast in activeBroadcasts) {
                    var curSnippet = curBroadcast.Snippet;
                    if (curSnippet == null)
                        continue;

                    LiveEvent ae = LoadFromLiveBroadcast(curBroadcast);
                    ae.scheduled = false;
                    result.Add(ae);
                }
            }
            return result;
        }

        /// <summary>
        /// The base handler runs first, then this switch. Method names not listed here get no
        /// further handling.
        /// </summary>
        protected override void ProcessJSCall(string methodName, string callback, string param)
        {
            base.ProcessJSCall(methodName, callback, param);

            switch (methodName) {
                case "dialog-resized":
                    NameValueCollection cw = System.Web.HttpUtility.ParseQueryString(param);
                    string height = cw["height"];
                    string width = cw["width"];

                    // The page reports its size unscaled, and it is multiplied by the overlay
                    // scale and rounded; for example a width of 500 at ScaleX 1.25 gives 625. A
                    // missing or non-numeric value makes int.Parse throw.
                    int newWidth = (int)Math.Round(int.Parse(width) * Overlay.ScaleX, 0);
                    int newHeight = (int)Math.Round(int.Parse(height) * Overlay.ScaleY, 0);

                    // The browser is resized and the form recentered only when the size actually
                    // changes.
                    if (newWidth != Width || newHeight != Height)
                    {
                        Width = newWidth;
                        Height = newHeight;
                        CefResize(Width, Height);
                        CenterToArea(_parentRect);
                    }
                    return;
                case "close-dialog":
                    // A cancel from the page sets both the dialog result and args.Cancel before
                    // the form is closed through BeginInvokeIfRequired.
                    DialogResult = DialogResult.Cancel;
                    args.Cancel = true;
                    this.BeginInvokeIfRequired(Close);
                    return;

                case "browse-button-clicked":
                    // Filter pairs are "label|patterns". The first pair, with the localized label,
                    // matches every supported extension, and one pair per format follows.
                    string filter = _parent.GetLocalizedText("ofdThumbnailFilterText") + @" (*.png, *.jpg, *.jpeg, *.jpe, *.jfif, *.exif, *.avif, *.heic, *.heif, *.hif, *.webp, *.tiff, *.tif)|*.png;*.jpg;*.jpeg;*.jpe;*.jfif;*.exif;*.avif;*.heic;*.heif;*.hif;*.webp;*.tiff;*.tif|PNG (*.png)|*.png|JPEG (*.jpg, *.jpeg, *.jpe, *.jfif, *.exif)|*.jpg;*.jpeg;*.jpe;*.jfif;*.exif|AV1 (*.avif)|*.avif|HEIC (*.heic, *.heif, *.hif)|*.heic;*.heif;*.hif|WebP (*.webp)|*.webp|TIFF (*.tiff, *.tif)|*.tiff;*.tif";

                    string initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    string ofdTitle = _parent.GetLocalizedText("ofdThumbnailTitle");
                    bool multiSelect = false;
                    var owner = this;
                    string file = null;
                    // The host's file dialog is opened through InvokeIfRequired with this form as
                    // owner. A null or empty result means the user picked nothing.
                    this.InvokeIfRequired(()=>{ file = (string)_host.CallFunction2("getfile", filter, initialDir, ofdTitle, multiSelect, owner); });
                    if (string.IsNullOrEmpty(file))
                        return;

                    long fileSize = new FileInfo(file).Length;
                    // 2 * 1024 * 1024 is 2,097,152 bytes, and a file of exactly that size is
                    // accepted and sent back to the page.
                    if (fileSize <= 2 * 1024 * 1024) //2 MB
                    {
                        ThumbnailFile = file;
                        ProcessJSCallback("set-thumbnail-filepath", Utils.SafeEscapeDataString(ThumbnailFile)); //update thumbnail again
                        return;
                    }

                    // A larger file shows a message box titled with the main form's caption and
                    // leaves ThumbnailFile unchanged.
                    Form mainForm = _host.CallFunction2("getmainform") as Form;
                    frmMessageBox.Show(this, _parent.GetLocalizedText("msgFileIsBiggerThan2MB"), mainForm.Text, icon: MessageBoxIcon.Hand);
                    return;

                case "start-broadcast":
                    // Missing text fields become empty strings, except privacy, which defaults to
                    // "public", and latencyPreference, which defaults to "normal".
                    NameValueCollection data = HttpUtility.ParseQueryString(param);
                    id = data["id"] ?? string.Empty;
                    title = data["title"] ?? string.Empty;
                    description = data["description"] ?? string.Empty;
                    tags = data["tags"] ?? string.Empty;
                    category = data["category"] ?? string.Empty;
                    privacy = data["privacy"] ?? "public";
                    latencyPreference = data["latencyPreference"] ?? "normal";
                    dateEnd = data["dateEnd"] ?? string.Empty;
                    DateTime.TryParse(dateEnd, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal, out dateEnd2);

                    // Each flag below becomes false when it is missing or is not "true" or "false"
                    // (bool.TryParse ignores case).
                    if (string.IsNullOrEmpty(data["enableDvr"]))
                        enableDvr = false;
                    else if (bool.TryParse(data["enableDvr"], out bool enableDvr_))
                        enableDvr = enableDvr_;
                    else
                        enableDvr = false;

                    if (string.IsNullOrEmpty(data["useBackupServer"]))
                        useBackupServer = false;
                    else if (bool.TryParse(data["useBackupServer"], out bool useBackupServer_))
                        useBackupServer = useBackupServer_;
                    else
                        useBackupServer = false;

                    if (string.IsNullOrEmpty(data["enable360Video"]))
                        enable360Video = false;
                    else if (bool.TryParse(data["enable360Video"], out bool enable360Video_))
                        enable360Video = enable360Video_;
                    else
                        enable360Video = false;

                    if (string.IsNullOrEmpty(data["manualTransition"]))
                        manualTransition = false;
                    else if (bool.TryParse(data["manualTransition"], out bool manualTransition_))
                        manualTransition = manualTransition_;
                    else
                        manualTransition = false;

                    // Taken as sent; it is null when the page omits it.
                    IngestionType = data["ingestionType"];

                    if (string.IsNullOrEmpty(data["endStreamEvent"]))
                        AutoEndLive = false;
                    else if (bool.TryParse(data["endStreamEvent"], out bool endStreamEvent_))
                        AutoEndLive = endStreamEvent_;
                    else
                        AutoEndLive = false;

                    // Overwrites any file chosen by the browse handler with the path the page
                    // sends, which may be null.
                    ThumbnailFile = data["thumbnailFilePath"];

                    // Accepting sets Cancel to false and the result to OK before the form is
                    // closed.
                    args.Cancel = false;
                    DialogResult = DialogResult.OK;
                    this.BeginInvokeIfRequired(Close);
                    return;

                case "link-clicked":
                    NameValueCollection parameters = HttpUtility.ParseQueryString(param);
                    // Links open only when the page sends a non-empty url.
                    if (!string.IsNullOrEmpty(parameters["url"]))
                        Utils.OpenLinkInBrowser(parameters["url"]);
                    return;
            }
        }

        #region stream popup props

        /// <summary>
        /// The read-only values are set by the start-broadcast handler. The settable ones can also
        /// be filled before Init, so they seed the first event in the list.
        /// </summary>
        public string Id { get { return id; } }

        public string Title { get { return title; } set { title = value; } }

        public string Description { get { return description; } set { description = value; } }

        public string Tags { get { return tags; } set { tags = value; } }

        public string Category { get { return category; } set { category = value; } }

        public string Privacy { get { return privacy; } set { privacy = value; } }

        public string LatencyPreference { get { return latencyPreference; } set { latencyPreference = value; } }

        public string DateStart { get { return dateStart; } }

        public bool EnableDvr { get { return enableDvr; } set { enableDvr = value; } }

        public bool UseBackupServer { get { return useBackupServer; } set { useBackupServer = value; } }

        public bool Enable360Video { get { return enable360Video; } set { enable360Video = value; } }

        public bool ManualTransition { get { return manualTransition; } set { manualTransition = value; } }
        /// <summary>
        /// Besides seeding the first event, it decides the ingestion type of fetched rtmp
        /// broadcasts in LoadFromLiveBroadcast.
        /// </summary>
        public string IngestionType { get; set; }

        /// <summary>
        /// Sent to the page as the first event's endStreamEvent and read back from the
        /// start-broadcast data.
        /// </summary>
        public bool AutoEndLive { get; set; }

        public string DateEnd { get { return dateEnd; } }

        public DateTime DateEnd2 { get { return dateEnd2; } }

        public double DurationHour { get { return durationHour; } }

        public double DurationMin { get { return durationMin; } }

        /// <summary>
        /// Copied into the payload only on the first page load, so it must be set before the page
        /// finishes loading.
        /// </summary>
        public bool HasDelay { get; set; }

        /// <summary>
        /// Set by the browse handler for files up to 2 MB, and replaced by the path the page sends
        /// with start-broadcast.
        /// </summary>
        public string ThumbnailFile { get; set; }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing){
            // Disposes the designer container when it exists, and the CefForm base always runs its
            // own cleanup afterwards.
            if (disposing && (components != null)){
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StreamPopup2));
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 262);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StreamPopup2";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "YouTube Live Video settings";
            ResumeLayout(false);
        }
        #endregion
    }
}
