/*
 * CEF control that shows the encoding-settings balloon and exchanges data with its page. Init only
 * stores the service, the resolution list, the selection and the framerate. OnLoadEnd sends them
 * to the page after the language file, so Init must run before the page finishes loading. Page
 * calls arrive through OnExecuteExternal2, are split into method, callback and parameter, and go
 * to ProcessJSCall. ProcessJSCall resizes the control when the page reports "dialog-resized". The
 * control expects an fBalloontip as its Parent, because the language lookup goes through that
 * form's ParentProps.
 */
using FacebookLive.ApiBase;
using BriviRa.Quamelix.AddinFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuameLix.ControlLibrary;
using CommonUtils = QuameLix.CommonUtils;
using Localizer = QuameLix.Localization.Localize.Localizer;
using System.Drawing;
using System.Globalization;
using QuameLix.ControlLibrary.Classes;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace FacebookLive
{
    public class cBalloonTip : CefControl
    {
        private string _serviceDesc;
        private string _curResJson;
        /// <summary>
        /// Each inner list holds a key into FacebookLiveProps.ResListByFps at [0], width [1],
        /// height [2], then bitrate, max bitrate and min bitrate at [3] to [5].
        /// </summary>
        private List<List<int>> _resList;
        private bool _is720plusCapable;
        private decimal _curFpsJson;

        public cBalloonTip() : base()
        {
            this.InitializeComponent();

            // In the designer, transparency is not switched on.
            if (DesignMode) { return; }

            this.Transparent = true;
        }

        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);
            
            var lang = Localizer.CultureJS;
            var jsFile = "encoding_settings_baloon_chrome";
            // The cast throws if the control is hosted by anything other than fBalloontip.
            var translatedJs = (string)((fBalloontip)this.Parent).ParentProps.Host.CallFunction2("getlanguage", jsFile, lang);
            ProcessJSCallback("set-language-file", $"value={translatedJs.SafeEscapeDataString()}&name={jsFile.SafeEscapeDataString()}&code={lang.SafeEscapeDataString()}", DevDebug);
            // The resolution table is sent before the selected resolution, framerate and service.
            SetResolutions();
            ProcessJSCallback("set-resolution", "resolution=" + _curResJson.SafeEscapeDataString() + "&is720pluscapable=" + (_is720plusCapable ? "true" : "false"));
            ProcessJSCallback("set-framerate", "framerate=" + _curFpsJson.ToString().SafeEscapeDataString());
            ProcessJSCallback("set-service", "service=" + _serviceDesc.SafeEscapeDataString());
        }

        private void SetResolutions()
        {
            var resList = _resList;

            var sb = new StringBuilder();
            foreach (var resItem in resList)
            {
                // For {1, 1280, 720, 2500, 4000, 1000} this appends ,"720p@F" : { "size" : "1280 x
                // 720", "bitrate" : "2500", "maxbitrate" : "4000", "minbitrate" : "1000", "skull"
                // : false }. Here F is ResListByFps[1], and skull is true only when [0] is 1081 or
                // more.
                sb.AppendFormat(",\"{0}p@{7}\" : {{ \"size\" : \"{1} x {2}\", \"bitrate\" : \"{3}\", \"maxbitrate\" : \"{4}\", \"minbitrate\" : \"{5}\", \"skull\" : {6} }}",
                    resItem[2], resItem[1], resItem[2], resItem[3], resItem[4], resItem[5], resItem[0] >= 1081 ? "true" : "false", FacebookLiveProps.ResListByFps[resItem[0]]);
            }
            // Turns the leading comma into the opening brace of a JSON object. An empty list
            // leaves no character to replace, so the indexer throws.
            sb[0] = '{';
            sb.Append('}');
            var sResList = sb.ToString();
            ProcessJSCallback("set-resolutions", "resolutions=" + sResList.SafeEscapeDataString());
        }

        /// <summary>
        /// Stores the value and pushes it to the page at once, unlike Init, which waits for
        /// OnLoadEnd.
        /// </summary>
        protected internal void SetSelectedFramerate(decimal curFpsJson)
        {
            _curFpsJson = curFpsJson;
            ProcessJSCallback("set-framerate", "framerate=" + _curFpsJson.ToString().SafeEscapeDataString());
        }

        protected internal void SetSelectedResolution(string curResJson)
        {
            _curResJson = curResJson;
            ProcessJSCallback("set-resolution", "resolution=" + _curResJson.SafeEscapeDataString() + "&is720pluscapable=" + (_is720plusCapable ? "true" : "false"));
        }

        /// <summary>
        /// Only stores values; nothing reaches the page until OnLoadEnd runs.
        /// </summary>
        public void Init(string serviceDesc, string curResJson, List<List<int>> resList, bool is720plusCapable, decimal curFpsJson)
        {
            _serviceDesc = serviceDesc;
            _curResJson = curResJson;
            _resList = resList;
            _is720plusCapable = is720plusCapable;
            _curFpsJson = curFpsJson;
        }

        protected override object OnExecuteExternal2(string Func, object[] args)
        {
            // Joins all arguments with commas so they can be split again below.
            var sb = new StringBuilder();
            if (args != null && args.Length > 0)
            {
                foreach (var item in args)
                {
                    sb.AppendFormat(",{0}", item);
                }
            }
            var param = sb.Length > 0 ? sb.ToString().Substring(1) : "";

            object result = null;
            string methodName = null;
            string callback = null;
            string fnParam = null;

            if (Func == "js_to_c")
            {
                // The limit of 3 keeps commas inside the parameter. For
                // "dialog-resized,cb,width=300,x" the method is "dialog-resized", the callback
                // "cb" and the parameter "width=300,x".
                var eParam = param.Split(new[] { "," }, 3, StringSplitOptions.None);
                if (eParam.Length > 0)
                {
                    methodName = eParam[0];
                    callback = eParam.Length > 1 ? eParam[1] : "";
                    fnParam = eParam.Length > 2 ? eParam[2] : "";
                }
            }
            else
            {
                // Any other function name becomes the method itself, with no callback and all
                // joined arguments as the parameter.
                methodName = Func;
                callback = "";
                fnParam = param;
            }

            if (!string.IsNullOrEmpty(methodName))
            {
                // The call is handled locally first, then passed to any OnProcessJSCall subscriber
                // with the same three values.
                ProcessJSCall(methodName, callback, fnParam);

                if (this.OnProcessJSCall != null)
                {
                    this.OnProcessJSCall(methodName, callback, fnParam);
                }
            }

            // The page always receives null as the return value.
            return result;
        }

        protected override void ProcessJSCall(string methodName, string callback, string param)
        {
            // Page calls are dropped once the control is closing, so no CEF call runs during
            // teardown.
            if (IsClosingAndSkipCefCallsOnClosing)
            {
                return;
            }

            base.ProcessJSCall(methodName, callback, param);
            if (System.Text.RegularExpressions.Regex.IsMatch(methodName, @"^dialog\-resized$"))
            {
                var qString = param.SplitQueryString(true);
                if (qString.ContainsKey("height") || qString.ContainsKey("width"))
                {
                    int height, width;
                    // Converts the current pixel size into unscaled units. At DpiScaleY 1.5, a
                    // ClientSize height of 150 gives curHeight 100.
                    var curHeight = (int)Math.Round(ClientSize.Height / QuameLix.ControlLibrary.Utils.DpiScaleY, 0);
                    var curWidth = (int)Math.Round(ClientSize.Width / QuameLix.ControlLibrary.Utils.DpiScaleX, 0);
                    // A dimension is kept at its current value unless it is present, parses as an
                    // invariant integer and differs. Height 120 at scale 1.5 becomes 180 pixels
                    // below.
                    height = qString.ContainsKey("height") && System.Int32.TryParse(qString["height"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out height) && (height != curHeight) ? height : curHeight;
                    width = qString.ContainsKey("width") && System.Int32.TryParse(qString["width"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out width) && (width != curWidth) ? width : curWidth;

                    var scaledSize = new Size((int)Math.Round(width * QuameLix.ControlLibrary.Utils.DpiScaleX, 0), (int)Math.Round(height * QuameLix.ControlLibrary.Utils.DpiScaleY, 0));
                    // Resizing only on a real change avoids redundant CefResize calls.
                    if (ClientSize != scaledSize)
                    {
                        ClientSize = scaledSize;
                        this.CefResize(scaledSize.Width, scaledSize.Height);
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // cBalloonTip
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(61)))), ((int)(((byte)(61)))));
            this.Name = "cBalloonTip";
            this.ResumeLayout(false);

        }
    }
}
