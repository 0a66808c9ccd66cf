/*
 * Hosts a browser-based dialog where the user sets up a Facebook live video before streaming, or
 * manages saved and scheduled live videos. The page calls in through ProcessJSCall with a method
 * name and a query-string parameter, and the form answers through ProcessJSCallback with JSON or
 * query strings. After navigation, OnLoadEnd sends the language file and an escaped copy of
 * _pbparams, then a one-shot timer ends that first-load phase. Later calls edit _pbparams, look up
 * countries, tags, places and games through _auth, save or delete videos, and close the form with
 * a DialogResult. Saves and deletes raise LiveVideoSaved and LiveVideoDeleted so an outer dialog
 * can update its own page.
 */
using FacebookLive.ApiBase;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.Extensions;
using QuameLix.Localization;
using Utils = QuameLix.ControlLibrary.Utils;

namespace FacebookLive
{
    /// <summary>
    /// Browser-hosted form whose behaviour depends on _mode: in prestream mode it collects
    /// broadcast settings and closes, and in manage mode it posts and deletes live videos itself.
    /// </summary>
    public sealed class StreamPopup : CefForm
    {
        /// <summary>
        /// Mode value that sizes the dialog against the mixer rectangle and closes the form after a
        /// save instead of posting the video.
        /// </summary>
        internal const string MODE_PRESTREAM = "prestream";
        /// <summary>
        /// Mode value in which save-broadcast posts the live video through _auth and keeps the form
        /// open.
        /// </summary>
        internal const string MODE_MANAGE = "manage";

        /// <summary>
        /// Raised after a successful save in manage mode, with the serialized details and the saved
        /// LiveVideo.
        /// </summary>
        public event LiveVideoEventHandler LiveVideoSaved;
        /// <summary>
        /// Raised after DeleteLiveVideo succeeds, carrying only the deleted id in VideoId.
        /// </summary>
        public event LiveVideoEventHandler LiveVideoDeleted;

        public delegate void LiveVideoEventHandler(object sender, LiveVideoEventArgs e);

        /// <summary>
        /// Event data for both events: a save fills Json and LiveVideo, and a delete fills only
        /// VideoId.
        /// </summary>
        public class LiveVideoEventArgs : EventArgs
        {
            public string Json { get; set; }
            public string VideoId { get; set; }
            public LiveVideo LiveVideo { get; set; }
        }

        /// <summary>
        /// Stays true until the 200 ms timer fires, so every OnLoadEnd before then repeats the page
        /// setup.
        /// </summary>
        internal bool firstLoadEnd = true;
        /// <summary>
        /// Cover images keyed by live video id, filled after a successful manage-mode save and read
        /// back when the page asks for a video's details.
        /// </summary>
        private Dictionary<string, FbLiveImage> customProfileImages = new Dictionary<string, FbLiveImage>();
        private StartStreamArgs args;
        private FacebookLiveProps _parent;
        private FacebookLiveAuth _auth;
        /// <summary>
        /// Mixer rectangle in prestream mode and Rectangle.Empty in manage mode.
        /// </summary>
        private Rectangle _parentRect;

        /// <summary>
        /// Shared settings object: it is escaped before being sent to the page, overwritten by
        /// save-broadcast, and read by the caller after the dialog closes.
        /// </summary>
        public PreBroadcastParams _pbparams;
        /// <summary>
        /// Raw query string from the last start-broadcast or save-broadcast call, so the caller can
        /// read what the page submitted.
        /// </summary>
        public string returnParams;

        /// <summary>
        /// Videos the page can select by id, and the list that delete-saved-live and the manage
        /// dialog's handler change.
        /// </summary>
        private List<LiveVideo> _liveVideos;
        private string _postAs2;
        private string _postAsLabel;

        /// <summary>
        /// Cover image URL entered by the user, passed to PostLiveVideo as customProfileImage on a
        /// save.
        /// </summary>
        private string imageFilename;
        private string imageMimeType;
        /// <summary>
        /// When true, sizing goes through the base class's SetInitSize; when false, ClientSize is
        /// set to the exact numbers.
        /// </summary>
        private bool doScaling = true;
        private System.Threading.Timer firstLoadDelayTimer;

        private List<FacebookCountry> countriesList;
        /// <summary>
        /// Video the user last picked in the page, checked by start-broadcast and updated by saves,
        /// lookups and deletes.
        /// </summary>
        private LiveVideo selectedLive;
        private string _mode;

        private string imageBase64String;

        private IContainer components;

        /// <summary>
        /// The parent must be a FacebookLiveProps, because _parent.oauth is read right after the
        /// cast.
        /// </summary>
        public StreamPopup(string url, ChannelProps parent, PreBroadcastParams pbparams,
            List<LiveVideo> liveVideos, string postAs2, string postAsLabel)
        {
            this.InitializeComponent();

            // In the designer only the layout is built, so none of the runtime fields are set.
            if (this.DesignMode)
                return;

            this._url = url;
            this._parent = parent as FacebookLiveProps;
            this._auth = _parent.oauth;
            _mode = pbparams.mode;
            // The mixer rectangle is fetched from the host only in prestream mode; manage mode
            // keeps an empty rectangle.
            _parentRect = _mode == StreamPopup.MODE_PRESTREAM ?
                (Rectangle)_parent.Host.CallFunction2("GetMixerRect") :
                Rectangle.Empty;
            this._pbparams = pbparams;
            this._liveVideos = liveVideos;
            this._postAs2 = postAs2;
            this._postAsLabel = postAsLabel;

            DevDebug = Api.ShowDebugMessages;
        }

        /// <summary>
        /// Centers the form over its Owner through Utils.CenterToOwner.
        /// </summary>
        public void CenterToArea(Rectangle area)
        {
            Utils.CenterToOwner(this.Owner, this);
        }

        /// <summary>
        /// Initialize StreamPopup parameters and navigate.
        /// </summary>
        internal void Init(StartStreamArgs args)
        {
            // Sets the starting client size, stores args and navigates; args must be stored first
            // because close-dialog and other page calls use it.
            SetInitSize(605, 445);

            this.args = args;
            Navigate();
        }

        /// <summary>
        /// Chooses between the base scaling path and an exact client size, based on doScaling.
        /// </summary>
        public override void SetInitSize(int clientWidth, int clientHeight)
        {
            if (doScaling)
                base.SetInitSize(clientWidth, clientHeight);
            else
                ClientSize = new Size(clientWidth, clientHeight);
        }

        /// <summary>
        /// Runs the first-load setup: page options, language strings, escaped settings, then the
        /// show-prestream-dialog call.
        /// </summary>
        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);

            // Later page loads, once the timer has cleared firstLoadEnd, only get the base
            // handling.
            if (!firstLoadEnd)
                return;

            // The page gets value=1 or value=0 to show or hide the video game field.
            ProcessJSCallback("set-video-game-visibility", string.Format(
                "value={0}", FacebookLiveProps.ShowVideoGameTag ? "1" : "0"));

            var appName = "prestream_dialog_chrome";
            var lang = QuameLix.Localization.Localize.Localizer.CultureJS;

            // The host returns the language text for this dialog and culture, and each of the
            // three values is escaped before going into the query string.
            var text = (string)_parent.Host.CallFunction2("getlanguage", appName, lang);
            ProcessJSCallback("set-language-file", string.Format(
                "value={0}&name={1}&code={2}",
                Utils.SafeEscapeDataString(text),
                Utils.SafeEscapeDataString(appName),
                Utils.SafeEscapeDataString(lang)), DevDebug);

            // Percent signs are doubled to "%25" before JS encoding and escaping; for example,
            // "50%" becomes "50%25" first. These fields stay escaped in _pbparams after this
            // point.
            if (!string.IsNullOrEmpty(_pbparams.title))
                _pbparams.title = Utils.SafeEscapeDataString(
                    HttpUtility.JavaScriptStringEncode(_pbparams.title.Replace("%", "%25")));
            if (!string.IsNullOrEmpty(_pbparams.description))
                _pbparams.description = Utils.SafeEscapeDataString(
                    HttpUtility.JavaScriptStringEncode(_pbparams.description.Replace("%", "%25")));
            if (!string.IsNullOrEmpty(_pbparams.videogame))
                _pbparams.videogame = Utils.SafeEscapeDataString(
                    HttpUtility.JavaScriptStringEncode(_pbparams.videogame.Replace("%", "%25")));

            // Rebuilds the id-to-name map for the check-in place; an id that SearchById does not
            // find leaves the map empty.
            _pbparams.checkinObj.Clear();
            if (!string.IsNullOrEmpty(_pbparams.checkin))
            {
                var checkin = _auth.SearchById(_pbparams.checkin, FacebookLiveAuth.PlaceTagType.checkin);
                if (checkin != null)
                    _pbparams.checkinObj.Add(checkin.id, HttpUtility.JavaScriptStringEncode(checkin.name));
            }

            // Each tag id is resolved to its name; ids that SearchById does not find are skipped
            // without an error.
            _pbparams.tagsObj.Clear();
            if (!string.IsNullOrEmpty(_pbparams.tags))
            {
                // Tag ids are comma separated, so commas inside tag names become "&#44;" to keep
                // them from reading as separators in the page.
                var tags = _pbparams.tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var id in tags)
                {
                    var tag = _auth.SearchById(id, FacebookLiveAuth.PlaceTagType.tag);
                    if (tag != null)
                        _pbparams.tagsObj.Add(
                            tag.id, HttpUtility.JavaScriptStringEncode(tag.name.Replace(",", "&#44;")));
                }
            }

            _pbparams.videogameObj.Clear();
            if (!string.IsNullOrEmpty(_pbparams.videogame))
            {
                // The lookup result replaces videogameObj, and game_id becomes the key whose value
                // equals videogame, or null if no value matches.
                _auth.GameTagLookup(_pbparams.videogame, dic =>
                {
                    _pbparams.videogameObj = (Dictionary<string, string>)dic;
                    _pbparams.game_id = dic
                        .FirstOrDefault(kvp => kvp.Value.Equals(_pbparams.videogame))
                        .Key;
                });
            }

            // Country codes are matched case-insensitively against CountriesList; for example "us"
            // finds the entry coded "US", and codes with no match are dropped.
            _pbparams.locationsObj.Clear();
            if (!string.IsNullOrEmpty(_pbparams.locations))
            {
                var locationsArr = _pbparams.locations.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var code in locationsArr)
                {
                    var country = CountriesList.Find(x => string.Equals(x.country_code, code, StringComparison.InvariantCultureIgnoreCase));
                    if (country != null)
                        _pbparams.locationsObj.Add(country.country_code, HttpUtility.JavaScriptStringEncode(country.name.Replace(",", "&#44;")));
                }
            }

            // The whole settings object, with the lookup maps just rebuilt, goes to the page as
            // JSON.
            var json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(_pbparams);
            ProcessJSCallback("show-prestream-dialog", json);

            // One-shot timer: it fires once after 200 ms and never repeats, because the period is
            // Timeout.Infinite.
            firstLoadDelayTimer = new System.Threading.Timer(firstLoadDelayTimerCallback, null, 200, Timeout.Infinite);
        }

        /// <summary>
        /// Ends the first-load phase; in prestream mode it centers the form first, then the timer
        /// disposes itself.
        /// </summary>
        private void firstLoadDelayTimerCallback(object state)
        {
            if (_mode == StreamPopup.MODE_PRESTREAM)
                CenterToArea(_parentRect);
            firstLoadEnd = false;
            firstLoadDelayTimer.Dispose();
            firstLoadDelayTimer = null;
        }

        /// <summary>
        /// Country list loaded on first use and cached; a null response or null data gives an empty
        /// list, which is cached too, so the lookup is not run again.
        /// </summary>
        public List<FacebookCountry> CountriesList
        {
            get
            {
                if (countriesList == null)
                {
                    var countries = _auth.CountryLookup(string.Empty);
                    countriesList = (countries == null) || (countries.data == null) ?
                        new List<FacebookCountry>() : countries.data;
                }
                return countriesList;
            }
        }

        /// <summary>
        /// Handles each page call by methodName; param is a URL query string and replies go back
        /// through ProcessJSCallback.
        /// </summary>
        protected override void ProcessJSCall(string methodName, string callback, string param)
        {
            base.ProcessJSCall(methodName, callback, param);
            
            switch (methodName)
            {
                case "dialog-resized":
                    // The page sends its size in unscaled units; for example width=500 with ScaleX
                    // 1.25 gives Math.Round(625) = 625 pixels.
                    var parameters = HttpUtility.ParseQueryString(param);
                    var newHScaled = parameters["height"];
                    var newWScaled = parameters["width"];
                    var position = parameters["reposition"];

                    var newWInt = (int)Math.Round(int.Parse(newWScaled) * Overlay.ScaleX, 0);
                    var newHInt = (int)Math.Round(int.Parse(newHScaled) * Overlay.ScaleY, 0);

                    // If the size is unchanged, nothing is resized or recentered.
                    if (newWInt == Width && newHInt == Height)
                        break;

                    Width = newWInt;
                    Height = newHInt;

                    CefResize(Width, Height, false, false);
                    CenterToArea(_parentRect);
                    break;
                // Cancel is set on both the form and args, and Close is queued through
                // BeginInvokeIfRequired rather than called directly.
                case "close-dialog":
                    DialogResult = DialogResult.Cancel;
                    args.Cancel = true;
                    frmEx.BeginInvokeIfRequired(this, Close);
                    break;
                case "start-broadcast":
                    var proceed = true;

                    var startParams = HttpUtility.ParseQueryString(param);
                    // An empty id or "0" means no saved video was picked, so the checks for
                    // scheduled videos are skipped.
                    _pbparams.id = startParams["id"];
                    if (!string.IsNullOrEmpty(_pbparams.id) && _pbparams.id != "0")
                    {
                        // Without a date field the id is cleared, so the broadcast does not use a
                        // saved video.
                        if (startParams["date"] == null)
                            _pbparams.id = null;
                        else if (selectedLive != null && selectedLive.status.StartsWith("SCHEDULED"))
                        {
                            Action warningAction = null;

                            var plannedTime = selectedLive.PlannedStartFromNow;
                            var mode = startParams["status"];

                            // With no status both flags keep their defaults (not manual, live).
                            // With status=manual this gives isManual true and isLive false, and
                            // any other value sets both to false.
                            var isManual = false;
                            var isLive = true;
                            if (!string.IsNullOrEmpty(mode))
                            {
                                isManual = mode.Equals("manual");
                                isLive = mode.Equals("live");
                            }

                            string message;
                            // Warns when manual start is chosen for a video not in manual mode, or
                            // when going live now on a non-manual scheduled video that is not
                            // already waiting live.
                            if (isManual && !selectedLive.is_manual_mode)
                            {
                                message = ((ChannelProps)_parent).GetLocalizedText("msgManualStartWarning");
                            }
                            else if (isLive && !selectedLive.is_manual_mode && !selectedLive.IsLiveButWaiting)
                            {
                                message = string.Format(((ChannelProps)_parent).GetLocalizedText("msgStartScheduledLiveAnyway"),
                                    plannedTime.ToLocalizedString(false));
                            }
                            else
                            {
                                message = string.Empty;
                                proceed = true;
                            }

                            // The Yes/No box runs on the UI thread with No as the default button;
                            // only Yes keeps proceed true, and with no message proceed stays true.
                            if (!string.IsNullOrEmpty(message))
                                frmEx.InvokeIfRequired2(this, warningAction = () => proceed = DialogResult.Yes == frmMessageBox.Show(this,
                                    message,
                                    ((ChannelProps)_parent).Text,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button2 // set the "no" button as default
                                    ));

                            // The chosen start flags are saved only if the user did not decline.
                            if (proceed)
                            {
                                _pbparams.isManualMode = isManual;
                                _pbparams.isLiveNow = isLive;
                            }
                        }
                    }

                    // On proceed the raw query is kept for the caller, a saved video is attached
                    // when an id remains, and the form closes with OK.
                    if (proceed)
                    {
                        returnParams = param;

                        if (!string.IsNullOrEmpty(_pbparams.id))
                            _pbparams.selectedLive = selectedLive;
                        _pbparams.startBroadcast = true;

                        DialogResult = DialogResult.OK;

                        frmEx.BeginInvokeIfRequired(this, Close);
                    }
                    break;
                case "save-broadcast":
                    // Each field in _pbparams is overwritten from the query, so a missing field
                    // becomes null.
                    var editParams = HttpUtility.ParseQueryString(param);
                    _pbparams.id = editParams["id"];
                    var isNew = string.IsNullOrEmpty(_pbparams.id);
                    _pbparams.title = editParams["title"];
                    _pbparams.description = editParams["description"];
                    _pbparams.checkin = editParams["checkin"];
                    _pbparams.privacy = editParams["privacy"];
                    _pbparams.tags = editParams["tags"];
                    _pbparams.videogame = editParams["videogame"];
                    _pbparams.game_id = editParams["game_id"];
                    _pbparams.type = editParams["type"];
                    _pbparams.scheduledDate = editParams["date"];
                    _pbparams.scheduledTime = editParams["time"];
                    _pbparams.locations = editParams["locations"];

                    DateTime time;
                    // When date and time parse together, planned_start_time becomes the UTC Unix
                    // timestamp and type is forced to scheduled; otherwise planned_start_time
                    // keeps its previous value.
                    if (DateTime.TryParse(
                        editParams["date"] + " " + editParams["time"], out time))
                    {
                        _pbparams.planned_start_time = (int)Utility.DateTimeToUnixTimeStamp(time.ToUniversalTime());
                        _pbparams.type = "scheduled";
                    }
                    // A null planned_start_time is sent as 0 in the string appended to
                    // returnParams.
                    this.returnParams = param + string.Format("&planned_start_time={0}",
                        _pbparams.planned_start_time ?? 0);

                    // Works on a clone, so customProfileImage and saveLiveVideo are set only on
                    // the copy that is posted and not on _pbparams.
                    var pbparams2 = _pbparams.Clone() as PreBroadcastParams;
                    pbparams2.customProfileImage = imageFilename;

                    pbparams2.saveLiveVideo = true;
                    // In manage mode the form is disabled while posting; the finally block
                    // re-enables it and tells the page the call ended, even after an error.
                    if (_mode == StreamPopup.MODE_MANAGE)
                    {
                        frmEx.InvokeIfRequired(this, () => Enabled = false);
                        try
                        {
                            if (string.IsNullOrEmpty(_pbparams.id))
                            {
                                _auth.LiveVideoId = _pbparams.id;
                                _auth.liveVideo = isNew ? (selectedLive = null) : selectedLive;
                            }

                            // The in-memory selected video takes the edited title, description and
                            // planned time, formatted as sortable UTC with a +0000 suffix.
                            if (selectedLive != null)
                            {
                                selectedLive.title = _pbparams.title;
                                selectedLive.description = _pbparams.description;
                                selectedLive.planned_start_time = string.Format("{0:s}+0000", time.ToUniversalTime());
                            }

                            if (_auth.PostLiveVideo(args, pbparams2, true, _postAs2, _postAsLabel))
                            {
                                // A second clone is trimmed of the mode, the support object and
                                // the image before it is stored and sent to the page.
                                var pbparams3 = pbparams2.Clone() as PreBroadcastParams;
                                pbparams3.livesupportObj = null;
                                pbparams3.mode = null;
                                pbparams3.isNew = isNew;
                                pbparams3.customProfileImage = null;

                                // After posting, _auth.liveVideo is the saved video, and it also
                                // becomes the selection.
                                var video = (selectedLive = _auth.liveVideo);
                                if (isNew)
                                {
                                    pbparams3.id = video.id;
                                    pbparams3.savedScheduledLive = new Dictionary<string, string>();
                                }
                                // User data is saved before the fields below are escaped, so the
                                // stored copy holds unescaped text.
                                _auth.SaveUserData(pbparams3, false);

                                // Builds the page's list entry from a localized template, using
                                // the planned start in general ("G") format plus " - title" when a
                                // title exists.
                                pbparams3.savedScheduledLive[video.id] = Utils.SafeEscapeDataString(
                                    HttpUtility.JavaScriptStringEncode(
                                    string.Format(_parent.GetLocalizedText("ScheduledLiveTextTemplate"),
                                    video.PlannedStartDateTime.ToString("G"),
                                    string.IsNullOrEmpty(video.title) ? string.Empty : " - " + video.title)));

                                pbparams3.title = Utils.SafeEscapeDataString(
                                    HttpUtility.JavaScriptStringEncode(pbparams3.title));

                                pbparams3.description = Utils.SafeEscapeDataString(
                                    HttpUtility.JavaScriptStringEncode(pbparams3.description));

                                pbparams3.videogame = Utils.SafeEscapeDataString(
                                    HttpUtility.JavaScriptStringEncode(pbparams3.videogame));

                                // Remembers the cover image under the saved video's id, so
                                // get-facebook-live-details can send it back later.
                                customProfileImages[video.id] = new FbLiveImage
                                {
                                    MimeType = imageMimeType,
                                    Base64String = imageBase64String
                                };

                                var json = new JavaScriptSerializer().Serialize(pbparams3);
                                ProcessJSCallback("set-facebook-live-details", json);
                                FireOnLiveVideoSaved(video, json);
                            }
                        }
                        catch (ApiException ex)
                        {
                            // Only ApiException is caught and shown to the user; other exceptions
                            // leave this handler after the finally block runs.
                            _parent.ShowError(ex.Message, this);
                        }
                        finally
                        {
                            frmEx.InvokeIfRequired(this, () => Enabled = true);
                            ProcessJSCallback("create-scheduled-live-callback", "");
                        }
                    }
                    else if (_pbparams.mode == StreamPopup.MODE_PRESTREAM)
                    {
                        // In prestream mode nothing is posted; the form closes with OK and the
                        // caller reads _pbparams and returnParams.
                        DialogResult = DialogResult.OK;
                        frmEx.BeginInvokeIfRequired(this, Close);
                    }
                    break;
                case "country-lookup":
                    var jsonRet = string.Empty;
                    var stageLocations = new Dictionary<string, string>();

                    var clParams = HttpUtility.ParseQueryString(param);
                    var q = clParams["q"];

                    // An empty query skips the search, so the page gets {"value":{}}.
                    if (!string.IsNullOrEmpty(q))
                    {
                        // Codes already chosen in the page, listed in values, are left out of the
                        // results.
                        var countryCodesStr = clParams["values"];
                        if (countryCodesStr == null)
                            countryCodesStr = "";
                        var countryCodes = new List<string>(countryCodesStr.Split(
                            new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        // A country matches when its code starts with q or its name contains q,
                        // both ignoring case, and results are sorted by name with commas in names
                        // replaced and HTML-encoded.
                        stageLocations = CountriesList
                        .Where(d => !countryCodes.Contains(d.country_code) &&
                            (d.country_code.StartsWith(q, StringComparison.InvariantCultureIgnoreCase) ||
                                d.name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0))
                        .OrderBy(d => d.name)
                        .ToDictionary(x => x.country_code, x => HttpUtility.HtmlEncode(x.name.Replace(",", "&#44;")));
                    }

                    // Wrapping the map in CallbackJson gives the page JSON shaped as
                    // {"value":{code:name}}.
                    jsonRet = new JavaScriptSerializer().Serialize(new CallbackJson
                    {
                        value = stageLocations
                    });
                    ProcessJSCallback("country-lookup-callback", jsonRet);
                    break;
                case "content-lookup":
                    string jsonC = null;

                    var clcParams = HttpUtility.ParseQueryString(param);
                    var qc = clcParams["q"];
                    // The fixed id is always added to the exclusion list; for example values
                    // "12,34" gives three ids, and a missing values gives one, since empty entries
                    // are removed.
                    var idsStr = String.Format("{0},{1}", clcParams["values"], "6014257998345");
                    var ids = new List<string>(idsStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

                    var clearContent = _auth.ContentTagLookup(qc);
                    // A null lookup result ends the call without any callback, so the page gets no
                    // reply.
                    if (clearContent == null) break;
                    var clearContentList = clearContent.data;
                    var stageProfiles = clearContentList
                        .Where(d => !ids.Contains(d.id))
                        .OrderBy(d => d.name)
                        .ToDictionary(x => x.id, x => HttpUtility.HtmlEncode(x.name.Replace(",", "&#44;")));

                    jsonC = new JavaScriptSerializer().Serialize(new CallbackJson
                    {
                        value = stageProfiles
                    });
                    ProcessJSCallback("content-lookup-callback", jsonC);
                    break;
                case "place-lookup":
                    string jsonPLookup = null;

                    var cpParams = HttpUtility.ParseQueryString(param);
                    var qp = cpParams["q"];
                    // Unlike the other lookups, places are neither filtered against chosen ids nor
                    // stripped of commas.
                    var places = _auth.PlaceTagLookup(qp);
                    if (places == null) break;
                    var stagePlaces = places.data
                        .OrderBy(d => d.name)
                        .ToDictionary(x => x.id, x => HttpUtility.HtmlEncode(x.name));

                    jsonPLookup = new JavaScriptSerializer().Serialize(new CallbackJson
                    {
                        value = stagePlaces
                    });
                    ProcessJSCallback("place-lookup-callback", jsonPLookup);
                    break;
                case "game-lookup":
                    var gameParams = HttpUtility.ParseQueryString(param);
                    var qg = gameParams["q"];

                    string jsonG = null;
                    // The lookup result replaces videogameObj and is sent to the page from inside
                    // the callback.
                    _auth.GameTagLookup(qg, dic =>
                    {
                        _pbparams.videogameObj = (Dictionary<string, string>)dic;

                        jsonG = new JavaScriptSerializer().Serialize(new CallbackJson
                        {
                            value = dic
                        });
                        ProcessJSCallback("game-lookup-callback", jsonG);
                    });
                    break;
                case "link-clicked":
                    var lcParams = HttpUtility.ParseQueryString(param);
                    var url = lcParams["url"];

                    Uri linkUri;
                    // Only absolute http or https URLs are opened; anything else is ignored.
                    if (Uri.TryCreate(url, UriKind.Absolute, out linkUri) &&
                        (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                        Process.Start(url);

                    break;
                case "live-video-lookup":
                    var jsonLvl = string.Empty;

                    var lvlParams = HttpUtility.ParseQueryString(param);
                    var liveId = lvlParams["value"];
                    var lv = _auth.GetLiveVideo(liveId);

                    if (lv != null)
                    {
                        // This is the same object as _pbparams, not a copy, so the escaped values
                        // written below stay in _pbparams.
                        var liveVideoPbparams = _pbparams;
                        liveVideoPbparams.title = Utils.SafeEscapeDataString(
                            HttpUtility.JavaScriptStringEncode(lv.title.Replace("%", "%25")));
                        liveVideoPbparams.description = Utils.SafeEscapeDataString(
                            HttpUtility.JavaScriptStringEncode(lv.description.Replace("%", "%25")));

                        liveVideoPbparams.checkinObj.Clear();
                        if (lv.video.place != null)
                        {
                            liveVideoPbparams.checkin = lv.video.place.id;
                            liveVideoPbparams.checkinObj.Add(
                                lv.video.place.id, HttpUtility.JavaScriptStringEncode(lv.video.place.name));
                        }

                        // Tags are rebuilt from the video's content tags: the fixed id is skipped,
                        // unknown ids are dropped, and the ids found are joined with commas.
                        liveVideoPbparams.tags = string.Empty;
                        liveVideoPbparams.tagsObj.Clear();
                        if (lv.video.content_tags != null && lv.video.content_tags.Count > 0)
                        {
                            var tagIds = new StringBuilder();
                            foreach (var x in lv.video.content_tags)
                            {
                                if (x == "6014257998345")
                                    continue;

                                var profile = _auth.SearchById(x, FacebookLiveAuth.PlaceTagType.tag);
                                if (profile != null)
                                {
                                    liveVideoPbparams.tagsObj.Add(
                                        profile.id, HttpUtility.JavaScriptStringEncode(profile.name.Replace(",", "&#44;")));
                                    tagIds.AppendFormat("{0}{1}", tagIds.Length > 0 ? "," : string.Empty, profile.id);
                                }
                            }
                            liveVideoPbparams.tags = tagIds.ToString();
                        }

                        // Both wall flags are cleared and then set from the post-as configuration.
                        liveVideoPbparams.privacy = lv.video.privacy.value;
                        liveVideoPbparams.isUserWall = false;
                        liveVideoPbparams.isPageWall = false;

                        var postAs = _auth.Channel.GetRtmpConfig("live_video_post_as");

                        string profileId, channelId;
                        PostOnEnum postOn;
                        _auth.ReadPostAsValues(postAs, out profileId, out postOn, out channelId);

                        // The else belongs to the inner if: when the profile and channel ids
                        // match, the user's own id means a user wall and any other id means a page
                        // wall, and when they differ both flags stay false.
                        if (profileId == channelId)
                            if (_auth.UserId == profileId)
                                liveVideoPbparams.isUserWall = true;
                            else
                                liveVideoPbparams.isPageWall = true;

                        jsonLvl = new JavaScriptSerializer().Serialize(liveVideoPbparams);
                    }

                    // When the lookup returns null, an empty string is sent as the reply.
                    ProcessJSCallback("live-video-lookup-callback", jsonLvl);
                    break;
                case "get-facebook-live-details":
                    var gscPbparams = HttpUtility.ParseQueryString(param);
                    // The value is a video id; if it is not found in _liveVideos, it is read as a
                    // time in milliseconds.
                    _pbparams.id = gscPbparams["value"];

                    // The cached selection is reused when the id matches; otherwise it is searched
                    // for in _liveVideos, giving null if the list is null.
                    if (selectedLive == null || _pbparams.id != selectedLive.id)
                        selectedLive = _liveVideos != null ?
                            _liveVideos.Find(v2 => v2.id == _pbparams.id) : null;

                    if (selectedLive != null)
                    {
                        // For a scheduled video, the page's date and time fields are filled from
                        // the planned start, as yyyy-MM-dd and HH:mm.
                        if (selectedLive.IsScheduled)
                        {
                            _pbparams.type = "scheduled";
                            _pbparams.scheduledDate = selectedLive.PlannedStartDateTime.ToString("yyyy-MM-dd");
                            _pbparams.scheduledTime = selectedLive.PlannedStartDateTime.ToString("HH:mm");
                        }
                    }
                    else
                    {
                        // A failed parse leaves epoch at 0; for example "90500" becomes 90
                        // seconds, because integer division rounds down.
                        long epoch;
                        long.TryParse(
                            gscPbparams["value"], System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out epoch);
                        // Convert from milliseconds to seconds and floor it.
                        _pbparams.planned_start_time = (int)(epoch / 1000);
                    }

                    // The clone drops the saved list, support object and mode before it is sent,
                    // while _pbparams keeps them.
                    var liveVideoPbparams2 = (PreBroadcastParams)_pbparams.Clone();
                    liveVideoPbparams2.savedScheduledLive = null;
                    liveVideoPbparams2.livesupportObj = null;
                    liveVideoPbparams2.mode = null;
                    if (selectedLive != null)
                    {
                        liveVideoPbparams2.description = Utils.SafeEscapeDataString(
                            HttpUtility.JavaScriptStringEncode(selectedLive.description));
                        liveVideoPbparams2.title = Utils.SafeEscapeDataString(
                            HttpUtility.JavaScriptStringEncode(selectedLive.title));

                        var video = selectedLive.video;
                        if (video != null)
                        {
                            // Tags and check-in are rebuilt from the video; ids that SearchById
                            // does not find are left out of the maps but stay in the tags string.
                            liveVideoPbparams2.tags = video.content_tags == null ?
                                null : string.Join(",", video.content_tags.ToArray());
                            liveVideoPbparams2.tagsObj.Clear();
                            if (!string.IsNullOrEmpty(liveVideoPbparams2.tags))
                            {
                                var tags = liveVideoPbparams2.tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (var id in tags)
                                {
                                    var tag = _auth.SearchById(id, FacebookLiveAuth.PlaceTagType.tag);
                                    if (tag != null)
                                        liveVideoPbparams2.tagsObj.Add(
                                            tag.id, HttpUtility.JavaScriptStringEncode(tag.name.Replace(",", "&#44;")));
                                }
                            }

                            liveVideoPbparams2.checkin = video.place == null ? null : video.place.id;
                            liveVideoPbparams2.checkinObj.Clear();
                            if (!string.IsNullOrEmpty(liveVideoPbparams2.checkin))
                            {
                                var checkin = _auth.SearchById(liveVideoPbparams2.checkin,
                                    FacebookLiveAuth.PlaceTagType.checkin);
                                if (checkin != null)
                                    liveVideoPbparams2.checkinObj.Add(
                                        checkin.id, HttpUtility.JavaScriptStringEncode(checkin.name));
                            }

                            liveVideoPbparams2.privacy = video.privacy == null ? null : video.privacy.value;
                        }
                    }
                    var json3 = new JavaScriptSerializer().Serialize(liveVideoPbparams2);
                    ProcessJSCallback("set-facebook-live-details", json3);

                    // A missing cached image sends an empty value, which clears any image shown in
                    // the page.
                    FbLiveImage customProfileImage = null;
                    customProfileImages.TryGetValue(liveVideoPbparams2.id, out customProfileImage);
                    SetFbLiveImageJs(customProfileImage);
                    break;
                case "delete-saved-live":
                    var dslParams = HttpUtility.ParseQueryString(param);
                    var idForDeletion = dslParams["value"];

                    // The call is ignored when there is no id or no video list.
                    if (string.IsNullOrEmpty(idForDeletion) || _liveVideos == null)
                        break;

                    // The current selection is reused only when it matches idForDeletion;
                    // otherwise the video with that id becomes the selection.
                    var selectedLiveVideo = selectedLive != null && selectedLive.id == idForDeletion ? selectedLive :
                        (selectedLive = _liveVideos.Find(v => v.id == idForDeletion));

                    if (selectedLiveVideo == null)
                        break;

                    var delete = false;

                    string titleText = string.Empty;
                    Action dslWarningAction = null;
                    titleText = string.IsNullOrEmpty(_postAsLabel) ?
                        args.Channel.DisplayName.Replace("&", "&&") :
                        string.Format("{0} - {1}", ((ChannelProps)_parent).GetMenuName(), _postAsLabel);
                    // Confirmation is asked only for scheduled or waiting-live videos; for any
                    // other video delete stays false and nothing is removed.
                    if (selectedLive.IsScheduled || selectedLive.IsLiveButWaiting)
                        frmEx.InvokeIfRequired2(this, dslWarningAction = () => delete = DialogResult.Yes == frmMessageBox.Show(this,
                            ((ChannelProps)_parent).GetLocalizedText("msgConfirmDeleteScheduledLive"),
                            titleText,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2 // set the "no" button as default
                            ));

                    if (delete)
                    {
                        // The video is taken out of the local list before the API call, so it
                        // stays removed even if the delete fails; the page and listeners are told
                        // only on success.
                        _liveVideos.Remove(selectedLive);

                        if (_auth.DeleteLiveVideo(idForDeletion))
                        {
                            ProcessJSCallback("delete-saved-live-callback", "value=" + idForDeletion);
                            FireOnLiveVideoDeleted(idForDeletion);
                        }
                    }

                    break;
                case "upload-image-clicked":
                    // Runs on the UI thread. The deprecation error is shown when URLs are not
                    // enabled, but the URL prompt still follows either way.
                    frmEx.InvokeIfRequired2(this, () =>
                        {
                            var owner = (Control)_parent.Host.CallFunction2("getmainform");

                            if (!IsCoverImageAsUrl)
                                _parent.ShowError("Custom image has been deprecated for scheduled live. Please specify a cover image URL instead", owner,
                                    ((ChannelProps)this._parent).GetLocalizedText("Custom image has been deprecated"));
                            imageFilename = (string)_parent.Host.CallFunction2("inputbox", owner, "Specify the URL for the cover image", "URL:", string.Empty);
                        });
                    break;
                case "delete-image-clicked":
                    // Clears the stored URL and tells the page to remove its image.
                    imageFilename = null;
                    SetFbLiveImageJs((string)null, (string)null);
                    break;
                case "manage-scheduled-button-clicked":
                    // Opens a second dialog in manage mode; its handlers keep this form's list and
                    // page in step with what it saves or deletes.
                    var pbparams = args.Clone();

                    string manageProfileId, manageChannelId;
                    PostOnEnum managePostOn;
                    _auth.ReadPostAsValues(_postAs2, out manageProfileId, out managePostOn, out manageChannelId);

                    LiveVideoEventHandler Created = null, Deleted = null;

                    // A saved video is added to _liveVideos if its id is new, or otherwise
                    // replaces only the selection, and its details are pushed to this page.
                    Created = (sender, e) =>
                    {
                        var ev = _liveVideos.Find(v2 => v2.id == e.LiveVideo.id);
                        if (ev == null)
                            _liveVideos.Add(selectedLive = e.LiveVideo);
                        else
                            selectedLive = e.LiveVideo;

                        ProcessJSCallback("set-facebook-live-details", e.Json);
                    };
                    Deleted = (sender, e) =>
                    {
                        ProcessJSCallback("delete-saved-live-callback", "value=" + e.VideoId);
                    };

                    _auth.ShowPreBroadcastDialog(pbparams, StreamPopup.MODE_MANAGE, _postAs2,
                        null, this, null, manageProfileId, managePostOn, manageChannelId,
                        Created, Deleted);
                    // Clears the guard set in OnExecuteExternal2 once ShowPreBroadcastDialog
                    // returns, so the button can open the dialog again.
                    isDialogEntered = false;

                    break;
                default:
                    break;
            }
        }

        private bool isDialogEntered = false;

        /// <summary>
        /// Drops js_to_c calls carrying manage-scheduled-button-clicked while isDialogEntered is
        /// set, so repeated clicks open only one manage dialog; all other calls pass through.
        /// </summary>
        protected override object OnExecuteExternal2(string Func, object[] args)
        {
            object retVal = null;
            if (Func == "js_to_c")
            {
                if (args.Any(a => (a != null) && a.ToString().Contains("manage-scheduled-button-clicked")))
                {
                    if (!isDialogEntered)
                    {
                        isDialogEntered = true;
                        retVal = base.OnExecuteExternal2(Func, args);
                    }
                }
                else
                {
                    retVal = base.OnExecuteExternal2(Func, args);
                }
            }
            else
            {
                retVal = base.OnExecuteExternal2(Func, args);
            }
            return retVal;
        }

        private void FireOnLiveVideoDeleted(string idDeleted)
        {
            if (LiveVideoDeleted != null)
                LiveVideoDeleted(this, new LiveVideoEventArgs { VideoId = idDeleted });
        }

        private void FireOnLiveVideoSaved(LiveVideo liveVideo, string json)
        {
            if (LiveVideoSaved != null)
                LiveVideoSaved(this, new LiveVideoEventArgs { Json = json, LiveVideo = liveVideo });
        }

        /// <summary>
        /// A null image clears the page's image; otherwise its data and MIME type are sent.
        /// </summary>
        private void SetFbLiveImageJs(FbLiveImage image)
        {
            if (image == null)
                SetFbLiveImageJs((string)null, (string)null);
            else
                SetFbLiveImageJs(image.Base64String, image.MimeType);
        }

        /// <summary>
        /// Empty data sends an empty string; otherwise the page gets a data URI,
        /// value=data:type;base64,data, with the data escaped.
        /// </summary>
        private void SetFbLiveImageJs(string base64data, string mimeType)
        {
            ProcessJSCallback("set-fb-live-image", string.IsNullOrEmpty(base64data) ? "" :
                string.Format("value=data:{0};base64,{1}", mimeType, Utils.SafeEscapeDataString(base64data)));
        }

        /// <summary>
        /// JSON wrapper so lookup replies have the shape {"value":{id:name}}.
        /// </summary>
        private class CallbackJson
        {
            public IDictionary<string, string> value;
        }

        class FbLiveImage
        {
            public string MimeType;
            public string Base64String;
        }

        private bool? isCoverImageAsUrl = null;

        /// <summary>
        /// The config flag is read once, defaults to false, and then cached for the life of the
        /// form.
        /// </summary>
        public bool IsCoverImageAsUrl
        {
            get
            {
                if (!isCoverImageAsUrl.HasValue)
                    isCoverImageAsUrl = StaticClass.CheckConfig<bool>("ISCOVERIMAGEASURL", "iscoverimageasurl", false);

                return isCoverImageAsUrl.Value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a borderless form that stays out of the taskbar; its client size is replaced when
        /// Init calls SetInitSize.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(StreamPopup));
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 262);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StreamPopup";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Facebook Live Video settings";
            this.ResumeLayout(false);
        }
    }
}
