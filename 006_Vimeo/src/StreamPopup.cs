/*
 * Shows an HTML pre-stream dialog in an embedded Chromium form where the user picks an existing
 * Vimeo live event or a new one, then collects that choice. The constructor takes the parent
 * Props, its auth object and the host's mixer rectangle. Init sizes the form and navigates to the
 * page. On the first load end it sends the language data and a JSON list of events to the page.
 * The page answers through ProcessJSCall with resize, close or start-broadcast messages, and
 * start-broadcast copies the choice into the public properties before closing with OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using QuameLix.Localization;
using QuameLix.ControlLibrary;

namespace Vimeo
{
    public sealed class StreamPopup : CefForm
    {
        private Props parent;
        /// <summary>
        /// Stays true until the delayed timer callback runs, so each load end before then repeats
        /// the whole page setup.
        /// </summary>
        internal bool firstLoadEnd = true;
        bool doScaling = true;
        Auth auth;
        Rectangle _parentRect;
        PrestreamParams pbp;
        System.Threading.Timer firstLoadDelayTimer;
        JavaScriptSerializer javascriptSerializer;

        IContainer components = null;

        public StreamPopup()
        {
            InitializeComponent();
            if (DesignMode)
                return;
        }

        public StreamPopup(BriviRa.Quamelix.AddinFramework.ChannelProps parent) : this()
        {
            // The result is stored back into the base-class _url, so later calls return the cached
            // value.
            _url = getDialogUrl();
            this.parent = parent as Props;
            auth = this.parent.auth;
            // The host returns the mixer area as a boxed Rectangle, and the cast throws if it
            // returns anything else.
            _parentRect = (Rectangle)(parent.Host.CallFunction2("GetMixerRect"));
            DevDebug = Api.ShowDebugMessages;
        }

        string getDialogUrl()
        {
            // Returns the cached value when set; otherwise reads the dialog HTML embedded as a
            // resource in this assembly.
            if (!string.IsNullOrEmpty(_url))
            {
                return _url;
            }

            return CefControl.GetResourceFileContent(Assembly.GetAssembly(GetType()), "prestream_dialog_outputs_vimeo.html", true);
        }

        public void CenterToArea(Rectangle area)
        {
            // Centers the form relative to Owner through Utils.CenterToOwner.
            Utils.CenterToOwner(Owner, this);
        }

        internal void Init()
        {
            // The size must be set before Navigate, because the page's first load end triggers the
            // setup.
            SetInitSize(605, 258);
            Navigate();
        }

        public override void SetInitSize(int clientWidth, int clientHeight)
        {
            // While doScaling holds, the base class applies its own scaling; otherwise the raw
            // client size is used.
            if (doScaling)
                base.SetInitSize(clientWidth, clientHeight);
            else
                ClientSize = new Size(clientWidth, clientHeight);
        }

        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);
            if (!firstLoadEnd)
                return;

            // set dialog language
            const string name = "prestream_dialog_vimeo_chrome";
            // Sends the page a query string with the localized strings for the current culture,
            // each value URL-escaped.
            var code = QuameLix.Localization.Localize.Localizer.CultureJS;
            var language = (string)parent.Host.CallFunction2("getlanguage", name, code);

            ProcessJSCallback("set-language-file", $"value={safeEscapeDataString(language)}&name={safeEscapeDataString(name)}&code={safeEscapeDataString(code)}", DevDebug);

            // set dialog properties
            pbp = new PrestreamParams
            {
                streamTitle = String.IsNullOrEmpty(StreamTitle) ? "" : safeEscapeDataString(StreamTitle.Replace("\n", "\\n").Replace("\"", "\\\"").Replace("\\u", "\\u")),
                title = String.IsNullOrEmpty(EventTitle) ? "" : safeEscapeDataString(EventTitle.Replace("\n", "\\n").Replace("\"", "\\\"").Replace("\\u", "\\u")),
                liveEvents = getLiveEvents(),
                hasDelay = HasDelay
            };

            // Index 0 always holds the "new event" entry that getLiveEvents adds first, so the
            // list is never empty. A stored EventId that is missing from the list is also
            // replaced.
            if (string.IsNullOrEmpty(EventId) || !pbp.liveEvents.Exists(e => e.id.Equals(EventId)))
            {
                // there is no current event
                if (pbp.liveEvents.Count > 1)
                {
                    // there are some events
                    // select the first one
                    EventId = pbp.liveEvents[1].id;
                }
                else
                {
                    // there are no events
                    // select New Event
                    EventId = pbp.liveEvents[0].id;
                }
            }

            pbp.id = EventId;
            var pbpSerialized = serialize(pbp);
            ProcessJSCallback("show-prestream-dialog", pbpSerialized);

            // the call to CenterToArea is delayed because otherwise the window suddenly shifts from its initial position
#pragma warning disable CA2000
            firstLoadDelayTimer = new System.Threading.Timer(firstLoadDelayTimerCallback, null, 200, Timeout.Infinite);
#pragma warning restore CA2000
        }

        private List<EventParam> getLiveEvents()
        {
            // The "new event" entry always comes first; real events follow in API order.
            var ne = new EventParam
            {
                id = EventParam.EventId_New,
                liveEvent = parent.GetLocalizedText("NewLiveEventLabel"),
            };
            var le = new List<EventParam> { ne };

            var response = auth.GetAllEvents();
            if (!response.IsSuccessful)
            {
                // If the API call fails, the error is shown and the list holds only the "new
                // event" entry.
                parent.ShowError(this, response.ErrorMessage, parent.Text);
                return le;
            }

            foreach (var ev in response.data)
            {
                // Events without an RTMPS link, a stream key or a streamable clip link are left
                // out of the dialog.
                if (string.IsNullOrEmpty(ev.rtmps_link) || string.IsNullOrEmpty(ev.stream_key) || ev.streamable_clip == null || string.IsNullOrEmpty(ev.streamable_clip.link))
                    continue;

                var e = new EventParam
                {
                    id = ev.Id,
                    title = ev.title,
                    streamTitle = ev.stream_title,
                    ingestionType = IngestionType,
                    srtEncryptionEnabled = ev.srt_encryption_enabled,
                    srtLink = ev.srt_link,
                    srtPassphrase = ev.srt_passphrase,
                };
                // For example, title "Concert" with stream title "Part 1" gives "Concert - Part
                // 1". With no stream title, null is appended and the label is just "Concert".
                e.liveEvent = e.title + (string.IsNullOrEmpty(e.streamTitle) ? null : " - " + e.streamTitle);

                le.Add(e);
            }

            return le;
        }

        void firstLoadDelayTimerCallback(object state)
        {
            // reposition of window after a delay
            // small hack because we cant receive height and width from cefsharp
            // so we need to wait for a height and width calls
            CenterToArea(_parentRect);
            // Clearing the flag here ends the page setup in OnLoadEnd, and the timer is disposed
            // because it only runs once.
            firstLoadEnd = false;
            firstLoadDelayTimer.Dispose();
            firstLoadDelayTimer = null;
        }

        protected override void ProcessJSCall(string methodName, string callback, string param)
        {
            base.ProcessJSCall(methodName, callback, param);
            switch (methodName)
            {
                case "dialog-resized":
                    var queryString = HttpUtility.ParseQueryString(param);
                    var h = queryString["height"];
                    var w = queryString["width"];
                    var reposition = queryString["reposition"];

                    // need to apply scaling because quamelix is reporting unscaled heights and widdths of the form
                    var width = (int)Math.Round((int.Parse(w) * Overlay.ScaleX), 0);
                    var height = (int)Math.Round((int.Parse(h) * Overlay.ScaleY), 0);
                    // An unchanged size skips both the browser resize and the recentering.
                    if (width == Width && height == Height)
                        break;

                    Width = width;
                    Height = height;
                    CefResize(Width, Height);
                    CenterToArea(_parentRect);
                    break;
                case "close-dialog":
                    DialogResult = DialogResult.Cancel;
                    this.BeginInvokeIfRequired(Close);
                    break;
                case "start-broadcast":
                    var queryStringBr = HttpUtility.ParseQueryString(param);
                    EventId = queryStringBr["id"];
                    StreamTitle = queryStringBr["streamTitle"];
                    EventTitle = queryStringBr["title"];
                    var ingestionType = queryStringBr["ingestionType"];
                    // Empty fields leave the previous IngestionType and SrtEncrypted values as
                    // they were.
                    if (!string.IsNullOrEmpty(ingestionType))
                        IngestionType = ingestionType;
                    var srtEncryptionEnabled = queryStringBr["srtEncryptionEnabled"];
                    if (!string.IsNullOrEmpty(srtEncryptionEnabled))
                        SrtEncrypted = srtEncryptionEnabled == "1" || srtEncryptionEnabled == "true";

                    if (!EventId.Equals(EventParam.EventId_New))
                    {
                        // cache event values
                        var e = pbp.liveEvents.Find(isCurrentEvent);
                        OriginalEventTitle = e.title;
                        OriginalStreamTitle = e.streamTitle;
                        SrtLink = e.srtLink;
                        SrtPassphrase = e.srtPassphrase;
                    }

                    DialogResult = DialogResult.OK;
                    this.BeginInvokeIfRequired(Close);
                    break;
            }
        }

        void doLookupCallback(string methodName, IDictionary<string, string> dic)
        {
            // Wraps the dictionary as {"value": {...}} and answers the page on
            // "<methodName>-callback".
            var value = serialize(new LookupValue { value = dic });
            ProcessJSCallback(methodName + "-callback", value);
        }

        string serialize(object obj)
        {
            // The serializer is created on first use and reused after that.
            if (javascriptSerializer == null)
                javascriptSerializer = new JavaScriptSerializer();
            return javascriptSerializer.Serialize(obj);
        }

        string safeEscapeDataString(string value)
        {
            return Utils.SafeEscapeDataString(value);
        }

        internal class PrestreamParams
        {
            public string streamTitle { get; set; }
            public string title { get; set; }
            public List<EventParam> liveEvents { get; set; }
            public string id { get; set; }
            public string service = Props.ServiceName.ToLower();
#pragma warning disable CA1819
            public List<string> ingestionTypes = new List<string> { "rtmps", "rtmp", "srt" };
#pragma warning restore CA1819

            public bool hasDelay;
        }

        internal class LookupValue
        {
            public IDictionary<string, string> value;
        }

        internal class EventParam
        {
            /// <summary>
            /// Id used by the page for the "create a new event" choice; it is compared against
            /// EventId when the broadcast starts.
            /// </summary>
            internal const string EventId_New = "new";
            string _ingestionType;

            public string id { get; set; }
            public string liveEvent { get; set; }
            public string title { get; set; }
            public string streamTitle { get; set; }

            public string ingestionType
            {
                get
                {
                    // An empty value falls back to "rtmps" and is stored, so later reads return
                    // the same value.
                    if (string.IsNullOrEmpty(_ingestionType))
                        _ingestionType = "rtmps";
                    return _ingestionType;
                }
                set { _ingestionType = value; }
            }
            public bool srtEncryptionEnabled { get; set; }
            public string srtLink { get; set; }
            public string srtPassphrase { get; set; }
        }

        /// <summary>
        /// StreamTitle, EventTitle, EventId, IngestionType and SrtEncrypted are filled from the
        /// page's start-broadcast message. EventId is also read on first load to preselect an
        /// event. The Original*, SrtLink and SrtPassphrase values are only set for existing events.
        /// </summary>
        public string StreamTitle { get; set; }
        public string EventTitle { get; set; }
        public string OriginalStreamTitle { get; set; }
        public string OriginalEventTitle { get; set; }
        public string EventId { get; set; }
        public string IngestionType { get; set; }
        public bool SrtEncrypted { get; set; }
        public bool HasDelay { get; set; }
        public string SrtLink { get; set; }
        public string SrtPassphrase { get; set; }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components, then lets the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StreamPopup));
            this.SuspendLayout();
            // 
            // StreamPopup2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StreamPopup2";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "YouTube Live Video settings";
            this.ResumeLayout(false);
        }


        bool isCurrentEvent(EventParam e)
        {
            // Predicate for List.Find; string == compares ordinally and treats two nulls as equal.
            return e.id == EventId;
        }
    }
}
