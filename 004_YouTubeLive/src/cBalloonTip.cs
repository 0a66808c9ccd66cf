/*
 * Shows encoding settings in an embedded browser balloon. Init stores the service, resolution,
 * audio rate and frame-rate values, and OnLoadEnd reads them to send the page a language file, a
 * resolution table and the current selections, so Init has to run before the page finishes
 * loading. Calls from the page arrive through OnExecuteExternal2, which splits them into a method
 * name, callback and parameter string for ProcessJSCall; here only dialog-resized is acted on,
 * resizing the control to fit the page.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace YouTubeLive
{
    public class cBalloonTip : CefControl
    {
        private string _serviceDesc;
        private string _curResJson;
        private int _curAudioRate;
        private bool _is720plusCapable;
        private decimal _mixerFps;
        private decimal _closestFps;

        public cBalloonTip()
        {
            InitializeComponent();
            Transparent = true;
        }

        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);

            string jsFile = "encoding_settings_baloon_chrome";
            string lang = QuameLix.Localization.Localize.Localizer.CultureJS;
            // The parent must be an fBalloontip whose ParentProps is a ChannelProps, or these
            // casts throw; the host resolves the language file from the script name and culture
            // code.
            var filename = ((BriviRa.Quamelix.AddinFramework.ChannelProps)((fBalloontip)(Parent)).ParentProps).Host.CallFunction2("getlanguage", jsFile, lang).ToString();

            ProcessJSCallback("set-language-file", $"value={Utils.SafeEscapeDataString(filename)}&name={Utils.SafeEscapeDataString(jsFile)}&code={Utils.SafeEscapeDataString(lang)}", DevDebug);

            // Each inner list is copied into a new array, so the in-place bitrate edits below
            // change only this copy.
            int[][] resList = frmYouTubeLive.ResList.Select(a => a.ToArray()).ToArray();

            if (frmYouTubeLive.Allow60FpsForYouTubeLive)
            {
                for (int i = 0; i < frmYouTubeLive.ResListByFps.Count; i++)
                {
                    // Entries are matched to ResListByFps by position, so both lists must be in
                    // the same order; only rates above 30 fps are scaled.
                    if (frmYouTubeLive.ResListByFps.ElementAt(i).Value <= 30)
                        continue;
                    // Indexes 3 to 5 hold bitrate, max and min bitrate; the formula reduces to x *
                    // (1 + FpsFactor), e.g. 4500 with factor 0.5 gives 6750.
                    resList[i][3] = (int)((((decimal)resList[i][3]) / 30) * 30 * frmYouTubeLive.FpsFactor + resList[i][3]);
                    resList[i][4] = (int)((((decimal)resList[i][4]) / 30) * 30 * frmYouTubeLive.FpsFactor + resList[i][4]);
                    resList[i][5] = (int)((((decimal)resList[i][5]) / 30) * 30 * frmYouTubeLive.FpsFactor + resList[i][5]);
                }
            }

            StringBuilder sbResolutions = new StringBuilder();
            foreach (int[] res in resList)
            {
                // Audio bitrate is taken out so the page shows the video share, e.g. 6750 - 128 =
                // 6622.
                res[3] -= _curAudioRate;
                res[4] -= _curAudioRate;
                res[5] -= _curAudioRate;

                // The key is height@fps with fps looked up by res[0]; size is width x height from
                // res[1] and res[2], and skull is always false.
                sbResolutions.AppendFormat(",\"{0}p@{7}\" : {{ \"size\" : \"{1} x {2}\", \"bitrate\" : \"{3}\", \"maxbitrate\" : \"{4}\", \"minbitrate\" : \"{5}\", \"skull\" : {6} }}", res[2], res[1], res[2], res[3], res[4], res[5], "false", frmYouTubeLive.ResListByFps[res[0]]);
            }

            // Every entry begins with a comma, so swapping the first for '{' and closing with '}'
            // yields one JSON object; this needs at least one resolution, since an empty builder
            // has no index 0.
            sbResolutions[0] = '{';
            sbResolutions.Append('}');
            string sbResolutionsToJson = sbResolutions.ToString();
            ProcessJSCallback("set-resolutions", "resolutions=" + Utils.SafeEscapeDataString(sbResolutionsToJson));

            ProcessJSCallback("set-resolution", "resolution=" + Utils.SafeEscapeDataString(_curResJson) + "&is720pluscapable=" + (_is720plusCapable ? "true" : "false"));
            ProcessJSCallback("set-framerate", "framerate=" + Utils.SafeEscapeDataString(_mixerFps.ToString(NumberFormatInfo.InvariantInfo)));
            ProcessJSCallback("set-service", "service=" + Utils.SafeEscapeDataString(_serviceDesc));
        }

        /// <summary>
        /// Resends the selection with the capability flag stored by Init, for use after the page
        /// has loaded.
        /// </summary>
        protected internal void SetSelectedResolution(string curResJson)
        {
            _curResJson = curResJson;

            ProcessJSCallback("set-resolution", "resolution=" + Utils.SafeEscapeDataString(_curResJson) + "&is720pluscapable=" + (_is720plusCapable ? "true" : "false"));
        }

        public void Init(string serviceDesc, string curResJson, int curAudioRate, bool is720plusCapable, decimal mixerFps, decimal closestFps)
        {
            _serviceDesc = serviceDesc;
            _curResJson = curResJson;
            _curAudioRate = curAudioRate;
            _is720plusCapable = is720plusCapable;
            _mixerFps = mixerFps;
            _closestFps = closestFps;
        }

        protected override object OnExecuteExternal2(string Func, object[] args)
        {
            if (IsClosingAndSkipCefCallsOnClosing)
                return null;

            //process execution for old skins without new API js_to_c

            var jsargs = new StringBuilder();

            if (args != null && args.Length > 0)
            {
                foreach (object a in args)
                    jsargs.AppendFormat(",{0}", a);
            }

            string sargs = jsargs.Length > 0 ? jsargs.ToString().Substring(1) : "";

            object result = null;
            string func = null, cb = null, param = null;

            if (Func == "js_to_c")
            {
                // The split stops at three parts, so commas inside the parameter survive:
                // "dialog-resized,cb,a,b" gives func "dialog-resized", cb "cb", param "a,b".
                string[] parts = sargs.Split(new string[] { "," }, 3, StringSplitOptions.None);

                if (parts.Length > 0)
                {
                    func = parts[0];
                    cb = parts.Length > 1 ? parts[1] : "";
                    param = parts.Length > 2 ? parts[2] : "";
                }
            }
            else
            {
                // Any other name is treated as the method itself, with no callback and all
                // arguments as the parameter.
                func = Func;
                cb = "";
                param = sargs;
            }

            if (!string.IsNullOrEmpty(func))
            {
                ProcessJSCall(func, cb, param);
                if (OnProcessJSCall != null)
                    OnProcessJSCall(func, cb, param);
            }

            return result;
        }

        protected override void ProcessJSCall(string methodName, string callback, string param)
        {
            if (IsClosingAndSkipCefCallsOnClosing)
                return;

            base.ProcessJSCall(methodName, callback, param);

            if (Regex.IsMatch(methodName, @"^dialog\-resized$"))
            {
                var queryParams = Utils.SplitQueryString(param);

                if (queryParams.ContainsKey("height") || queryParams.ContainsKey("width"))
                {
                    int h;
                    // Sizes are compared in unscaled page units; a missing, unparseable or
                    // unchanged value keeps the current size, e.g. height 450 at scale 1.5 is 300,
                    // and a reported 320 becomes 480 pixels.
                    if (!queryParams.ContainsKey("height") || !int.TryParse(queryParams["height"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out h) || (int)Math.Round(ClientSize.Height / Utils.DpiScaleY) == h)
                        h = (int)Math.Round(ClientSize.Height / Utils.DpiScaleY);
                    int w;
                    if (!queryParams.ContainsKey("width") || !int.TryParse(queryParams["width"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out w) || (int)Math.Round(ClientSize.Width / Utils.DpiScaleX) == w)
                        w = (int)Math.Round(ClientSize.Width / Utils.DpiScaleX);

                    Size sz = new Size((int)Math.Round(w * Utils.DpiScaleX), (int)Math.Round(h * Utils.DpiScaleY));
                    // Resizing only on a real change avoids needless work; the update is
                    // marshalled to the UI thread and CefResize keeps the browser in step with the
                    // control.
                    if (ClientSize != sz)
                        this.BeginInvokeIfRequired(() =>
                        {
                            ClientSize = sz;
                            CefResize(sz.Width, sz.Height);
                        });
                }
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.FromArgb(61, 61, 61);
            this.Name = "cBalloonTip";
            this.ResumeLayout(false);
        }
    }
}
