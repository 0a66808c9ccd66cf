using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;

namespace Kick
{
    /// <summary>
    /// Pre-stream dialog hosted in a web page: it shows the stream title and category saved for
    /// the profile, looks categories up for the page, and returns the chosen Title and CategoryId
    /// through DialogResult OK.
    /// </summary>
    public sealed class StreamPopup : CefForm
    {
        private Props parent;
        /// <summary>
        /// Stays true until the delayed centering timer fires after the first load; Auth pumps
        /// messages until then.
        /// </summary>
        internal bool firstLoadEnd = true;
        private bool doScaling = true;
        private Auth auth;
        private Rectangle _parentRect;
        private System.Threading.Timer firstLoadDelayTimer;
        private JavaScriptSerializer javascriptSerializer;

        private IContainer components = null;

        public StreamPopup()
        {
            InitializeComponent();
        }

        public StreamPopup(BriviRa.Quamelix.AddinFramework.ChannelProps parent) : this()
        {
            // _url is set before parent is stored. getDialogUrl keeps any _url already set and
            // otherwise loads the page embedded in this assembly.
            _url = getDialogUrl();
            // parent must be a Props: any other ChannelProps leaves this.parent null, and the next
            // line throws.
            this.parent = parent as Props;
            auth = this.parent.auth;
            // Read once here. CenterToArea centres on Owner and does not use the rectangle it is
            // given.
            _parentRect = (Rectangle)(parent.Host.CallFunction2("GetMixerRect"));
            DevDebug = Api.ShowDebugMessages;
        }

        public string Title { get; set; }

        public string CategoryId { get; set; }

        private string getDialogUrl()
        {
            if (!string.IsNullOrEmpty(_url))
                return _url;

            return CefControl.GetResourceFileContent(Assembly.GetAssembly(GetType()), "prestream_dialog_outputs_kick.html", true);
        }

        public void CenterToArea(Rectangle area)
        {
            Utils.CenterToOwner(Owner, this);
        }

        internal void Init()
        {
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
            // Only the first load end sends the language and the saved values. firstLoadEnd is
            // cleared by the timer callback, not here.
            if (!firstLoadEnd)
                return;

            // set dialog language
            const string name = "prestream_dialog_kick_chrome";
            var code = QuameLix.Localization.Localize.Localizer.CultureJS;
            var language = (string)parent.Host.CallFunction2("getlanguage", name, code);

            // Each value is escaped so an & or = inside it cannot split the query string.
            ProcessJSCallback("set-language-file", $"value={safeEscapeDataString(language)}&name={safeEscapeDataString(name)}&code={safeEscapeDataString(code)}", DevDebug);

            // The saved category is shown by name, looked up by its id.
            var pbp = new PrestreamParams
            {
                streamTitle = string.IsNullOrEmpty(Title) ? "" : safeEscapeDataString(Title),
                categoryId = CategoryId ?? "",
                category = string.IsNullOrEmpty(CategoryId) ? "" : safeEscapeDataString(auth.GetCategory(CategoryId) ?? ""),
            };
            // The title is escaped but categoryId is sent as is. An id with no known category
            // shows an empty name.
            ProcessJSCallback("show-prestream-dialog", serialize(pbp));

            // the call to CenterToArea is delayed because otherwise the window suddenly shifts from its initial position
            firstLoadDelayTimer = new System.Threading.Timer(firstLoadDelayTimerCallback, null, 200, Timeout.Infinite);
        }

        /// <summary>
        /// Runs once on a timer thread, 200 ms after the first load end. A one-shot timer may
        /// dispose itself from its own callback.
        /// </summary>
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
                    // The page reports unscaled pixels, e.g. width 605 at ScaleX 1.5 gives 907.5,
                    // which rounds to 908. A missing or non-numeric width or height throws.
                    var width = (int)Math.Round(int.Parse(queryString["width"]) * Overlay.ScaleX, 0);
                    var height = (int)Math.Round(int.Parse(queryString["height"]) * Overlay.ScaleY, 0);
                    // An unchanged size is skipped, so repeated reports do not resize and recentre
                    // the window.
                    if (width == Width && height == Height)
                        break;

                    Width = width;
                    Height = height;
                    CefResize(Width, Height);
                    CenterToArea(_parentRect);
                    break;
                case "category-lookup":
                    // The page searches categories by name; the answer maps id to name.
                    var lookup = HttpUtility.ParseQueryString(param);
                    int page;
                    // An absent or non-numeric page is passed as null, and a missing q as an empty
                    // search.
                    var categories = auth.GetCategories(lookup["q"] ?? "",
                        int.TryParse(lookup["page"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out page) ? page : (int?)null);
                    // Ids are written in invariant form, and a repeated id keeps the last name. A
                    // null result sends an empty map.
                    var dic = new Dictionary<string, string>();
                    if (categories != null)
                        foreach (var category in categories)
                            dic[category.id.ToString(NumberFormatInfo.InvariantInfo)] = category.name;
                    ProcessJSCallback("category-lookup-callback", serialize(new LookupValue { value = dic }));
                    break;
                case "close-dialog":
                    // DialogResult is set before the close is queued, so the caller sees Cancel.
                    DialogResult = DialogResult.Cancel;
                    this.BeginInvokeIfRequired(Close);
                    break;
                case "start-broadcast":
                    var startParams = HttpUtility.ParseQueryString(param);
                    // Both are taken as sent, and each is null when the page omits it.
                    Title = startParams["title"];
                    CategoryId = startParams["categoryId"];

                    DialogResult = DialogResult.OK;
                    this.BeginInvokeIfRequired(Close);
                    break;
            }
        }

        private string serialize(object obj)
        {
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
            /// <summary>
            /// Public fields are serialized too. ToLower uses the current culture.
            /// </summary>
            public string service = Props.ServiceName.ToLower();
        }

        internal class LookupValue
        {
            /// <summary>
            /// Serialized as {"value":{id:name,...}}.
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
            this.Text = "Kick stream settings";
            this.ResumeLayout(false);
        }
    }
}
