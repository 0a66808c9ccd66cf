using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;

namespace Twitch
{
    /// <summary>
    /// Pre-stream dialog hosted in a web page: it shows the channel's title, category, tags,
    /// language, content classification labels, rerun and branded-content flags, lets the page
    /// look categories up, and returns the chosen values through DialogResult OK.
    /// </summary>
    public sealed class StreamPopup : CefForm
    {
        private ChannelProps parent;
        /// <summary>
        /// Stays true until the delayed centering timer fires after the first load; OAuthTwitch
        /// pumps messages until then.
        /// </summary>
        internal bool firstLoadEnd = true;
        private bool doScaling = true;
        private OAuthTwitch oauth;
        private Rectangle _parentRect;
        private System.Threading.Timer firstLoadDelayTimer;
        private JavaScriptSerializer javascriptSerializer;

        private IContainer components = null;

        public StreamPopup()
        {
            InitializeComponent();
        }

        public StreamPopup(ChannelProps parent) : this()
        {
            _url = getDialogUrl();
            this.parent = parent;
            oauth = (OAuthTwitch)parent.OAuth;
            // GetMixerRect may return something other than a Rectangle; _parentRect then stays
            // empty.
            var rect = parent.Host.CallFunction2("GetMixerRect");
            if (rect is Rectangle)
                _parentRect = (Rectangle)rect;
        }

        public string StreamTitle { get; set; }

        /// <summary>
        /// The category as id and name.
        /// </summary>
        public KeyValuePair<string, string> StreamCategory { get; set; }

        public IEnumerable<string> StreamTags { get; set; }

        /// <summary>
        /// The broadcast language as two-letter code and name.
        /// </summary>
        public KeyValuePair<string, string> StreamLanguage { get; set; }

        /// <summary>
        /// The ids of the content classification labels that are on.
        /// </summary>
        public IEnumerable<string> StreamContentClassificationLabels { get; set; }

        public bool StreamRerun { get; set; }

        public bool StreamIsBrandedContent { get; set; }

        private string getDialogUrl()
        {
            // Reuses a URL that is already set; otherwise the dialog page is loaded from the
            // assembly's embedded resource.
            if (!string.IsNullOrEmpty(_url))
                return _url;

            return CefControl.GetResourceFileContent(Assembly.GetAssembly(GetType()), "prestream_dialog_outputs_twitch.html", true);
        }

        public void CenterToArea(Rectangle area)
        {
            QuameLix.ControlLibrary.Utils.CenterToOwner(Owner, this);
        }

        internal void Init()
        {
            // Client size before scaling. The page reports its real size later through
            // "dialog-resized".
            SetInitSize(605, 258);
            Navigate();
        }

        public override void SetInitSize(int clientWidth, int clientHeight)
        {
            if (doScaling)
                base.SetInitSize(clientWidth, clientHeight);
            else
                ClientSize = new Size(clientWidth, clientHeight);
        }

        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);
            // Language and dialog data are sent only while firstLoadEnd is still true, so later
            // page loads do not reset the user's entries.
            if (!firstLoadEnd)
                return;

            // set dialog language
            const string name = "prestream_dialog_twitch_chrome";
            var code = QuameLix.Localization.Localize.Localizer.CultureJS;
            var language = (string)parent.Host.CallFunction2("getlanguage", name, code);

            // The language file goes to the page before "show-prestream-dialog", so the dialog is
            // filled after its texts are set.
            ProcessJSCallback("set-language-file", string.Format("value={0}&name={1}&code={2}", safeEscapeDataString(language), safeEscapeDataString(name), safeEscapeDataString(code)), DevDebug);

            // The labels offered are those the service lists for the UI locale; the channel's own
            // are marked on.
            var on = StreamContentClassificationLabels ?? Enumerable.Empty<string>();
            var pbp = new PrestreamParams
            {
                streamTitle = StreamTitle ?? "",
                categoryId = StreamCategory.Key ?? "",
                category = StreamCategory.Value ?? "",
                tags = StreamTags == null ? new List<string>() : StreamTags.ToList(),
                language = StreamLanguage.Key ?? "",
                languages = oauth.AllCultures.Where(c => c.TwoLetterISOLanguageName.Length == 2)
                    .GroupBy(c => c.TwoLetterISOLanguageName).ToDictionary(g => g.Key, g => g.First().NativeName),
                ccls = (oauth.CCLs ?? Enumerable.Empty<ContentClassificationLabel>())
                    .Select(l => new LabelParam { id = l.id, name = l.name, description = l.description, enabled = on.Contains(l.id) }).ToList(),
                rerun = StreamRerun,
                brandedContent = StreamIsBrandedContent,
            };
            ProcessJSCallback("show-prestream-dialog", serialize(pbp));

            // the call to CenterToArea is delayed because otherwise the window suddenly shifts from its initial position
            firstLoadDelayTimer = new System.Threading.Timer(firstLoadDelayTimerCallback, null, 200, Timeout.Infinite);
        }

        private void firstLoadDelayTimerCallback(object state)
        {
            CenterToArea(_parentRect);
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
                    // The page reports its size unscaled, and it is scaled to window pixels. For
                    // example, width 600 at ScaleX 1.25 gives 750. A missing or non-numeric value
                    // makes int.Parse throw.
                    var width = (int)Math.Round(int.Parse(queryString["width"]) * Overlay.ScaleX, 0);
                    var height = (int)Math.Round(int.Parse(queryString["height"]) * Overlay.ScaleY, 0);
                    // An unchanged size does no resize and no re-centering.
                    if (width == Width && height == Height)
                        break;

                    Width = width;
                    Height = height;
                    CefResize(Width, Height);
                    CenterToArea(_parentRect);
                    break;
                case "search-category":
                    // The category is chosen in the search dialog, starting from the one shown;
                    // the page gets the choice (id and name) back, or nothing when cancelled.
                    var current = HttpUtility.ParseQueryString(param ?? "");
                    var chosen = new Dictionary<string, string>();
                    using (var search = new SearchCategories(parent as frmTwitchProps, current["categoryId"], current["category"]))
                    {
                        // A cancelled search, or one with an empty GameId, returns an empty
                        // dictionary.
                        if (search.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(search.GameId))
                            chosen[search.GameId] = search.GameName;
                    }
                    ProcessJSCallback("search-category-callback", serialize(new LookupValue { value = chosen }));
                    break;
                case "close-dialog":
                    DialogResult = DialogResult.Cancel;
                    // Close runs on the form's thread because JS calls can come from another
                    // thread.
                    this.BeginInvokeIfRequired(Close);
                    break;
                case "start-broadcast":
                    // Tags and labels come as comma-separated lists; rerun and branded content as
                    // "1" or "true".
                    var values = HttpUtility.ParseQueryString(param ?? "");
                    StreamTitle = values["title"] ?? "";
                    StreamCategory = new KeyValuePair<string, string>(values["categoryId"], values["category"]);
                    StreamTags = splitList(values["tags"]);
                    // The page returns only the code, so the code fills both the key and the name.
                    StreamLanguage = new KeyValuePair<string, string>(values["language"], values["language"]);
                    StreamContentClassificationLabels = splitList(values["ccls"]);
                    StreamRerun = isTrue(values["rerun"]);
                    StreamIsBrandedContent = isTrue(values["brandedContent"]);

                    DialogResult = DialogResult.OK;
                    this.BeginInvokeIfRequired(Close);
                    break;
            }
        }

        private static List<string> splitList(string value)
        {
            // Null gives an empty list. Blank and whitespace-only entries are dropped. For
            // example, " a, b,,c " gives [a, b, c].
            return (value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
        }

        private static bool isTrue(string value)
        {
            // Only "1" or "true" (any case) count as true; null and anything else are false.
            return value == "1" || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        private string serialize(object obj)
        {
            // One serializer is made on first use and reused.
            if (javascriptSerializer == null)
                javascriptSerializer = new JavaScriptSerializer();
            return javascriptSerializer.Serialize(obj);
        }

        private string safeEscapeDataString(string value)
        {
            return BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(value);
        }

        internal class PrestreamParams
        {
            public string streamTitle { get; set; }
            public string categoryId { get; set; }
            public string category { get; set; }
            public List<string> tags { get; set; }
            public string language { get; set; }
            public Dictionary<string, string> languages { get; set; }
            public List<LabelParam> ccls { get; set; }
            public bool rerun { get; set; }
            public bool brandedContent { get; set; }
            /// <summary>
            /// A public field, which JavaScriptSerializer writes along with the properties. It
            /// sends the lower-cased service name.
            /// </summary>
            public string service = frmTwitchProps.ServiceName.ToLower();
        }

        internal class LabelParam
        {
            public string id { get; set; }
            public string name { get; set; }
            public string description { get; set; }
            public bool enabled { get; set; }
        }

        internal class LookupValue
        {
            /// <summary>
            /// Serialized as {"value":{id:name}}, or {"value":{}} when nothing was chosen.
            /// </summary>
            public IDictionary<string, string> value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // StreamPopup
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StreamPopup";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Twitch stream settings";
            this.ResumeLayout(false);
        }
    }
}
