/*
 * Backs the channel-properties form for a live-video streaming service, and extends a base channel
 * form with OAuth login, live-video selection, category and ingest-server choice. Construction
 * wires the authorize label and hides unused base controls, while the ChannelPropsArgs overload
 * can run the setup wizard first. SetChannelToUi restores tokens, checks port 443, fills the
 * categories and codecs, and then reselects the saved video. The validate hooks check
 * authorization and the port, then create or update the video through oauth. Save writes the
 * active video's id, title and ingest choice back into Channel. The form shares state among these
 * methods through the oauth object, ActiveVideo and the programmaticChange and fetchChannels
 * flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using BriviRa.Quamelix.AddinFramework.Properties;
using QuameLix.ControlLibrary;
using QuameLix.ControlLibrary.ExtensionMethods;
using QuameLix.CommonUtils;

namespace DailyMotion
{
    public partial class frmDailyMotion : BriviRa.StreamingSdk.ChannelPropsForm1
    {
        /// <summary>
        /// Static so that host code can read the service identity without creating a form. The
        /// constructor copies this value into _serviceName.
        /// </summary>
        public static string ServiceName = "DailyMotion";
        public static string MenuName = "Dailymotion";
        public static Bitmap ServiceIcon = Properties.Resources.dailymotion_16;

        /// <summary>
        /// A codec key prefix. Codecs whose keys start with it are removed from the codec list when
        /// DisableAVMH264 is true.
        /// </summary>
        private const string DorteRoHwEncoderKey = "libh264aver";
        /// <summary>
        /// Null until the first read. The static field caches the result of the config lookup for
        /// every instance of the form.
        /// </summary>
        private static bool? disableAVMH264;
        /// <summary>
        /// Reads the DISABLEAVMH264FORDM setting once, passing true to CheckConfig, and afterwards
        /// returns the cached value.
        /// </summary>
        private static bool DisableAVMH264
        {
            get
            {
                if (!disableAVMH264.HasValue) {
                    disableAVMH264 = StaticClass.CheckConfig<bool>("DISABLEAVMH264FORDM", "disableavmh264fordm", true);
                }

                return disableAVMH264.Value;
            }
        }
        protected override bool UseKbitAudioRate { get { return true; } }

        /// <summary>
        /// The category selected when a video has no category and after the category list is
        /// reloaded.
        /// </summary>
        internal const string GamingCategoryKey = "videogames";
        internal const string DefaultCategoryKey = "videogames";

        /// <summary>
        /// Builds a new Guid on each call, but always from the same literal, so every call returns
        /// an equal value.
        /// </summary>
        public override Guid _serviceId { get { return new Guid("f339db49-5268-4333-8a7e-060b3b13928a"); } }

        /// <summary>
        /// Created in the constructor and also assigned to StreamAuth. It holds the tokens, the
        /// username, the selected VideoId and the Videos dictionary that the dropdown entries are
        /// matched against.
        /// </summary>
        internal oAuthDailyMotion oauth;
        /// <summary>
        /// The video the user is working with. It is set by cboStreamChannel_SelectedIndexChanged,
        /// and SaveVideoDetails and Save read it.
        /// </summary>
        internal Video ActiveVideo;

        /// <summary>
        /// The ingest dropdown entry that stands for automatic server choice. Save stores an empty
        /// PreferredRtmpUrl when it is selected.
        /// </summary>
        internal string AutoIngestLabel { get { return GetLocalizedText("AutoRTMPServer"); } }
        internal string defaultIngestLabel;
        /// <summary>
        /// Lazily caches the localized text on first read. The setter lets callers replace the
        /// label text.
        /// </summary>
        internal string DefaultIngestLabel { get { return defaultIngestLabel ?? (defaultIngestLabel = GetLocalizedText("DefaultRTMPServer")); } set { defaultIngestLabel = value; } }
        /// <summary>
        /// The dropdown text that marks a not-yet-created video. IsCreateNewVideoSelected compares
        /// the combo text against it exactly.
        /// </summary>
        internal string CreateNewVideoLabel { get { return GetLocalizedText("NewLiveVideo"); } }

        /// <summary>
        /// Returns right after InitializeComponent in the designer, so no oauth object or handlers
        /// exist there.
        /// </summary>
        public frmDailyMotion()
        {
            InitializeComponent();

            if (DesignMode) {
                return;
            }

            _serviceName = ServiceName;

            SetPluginDefaults();

            if (!DesignMode) {
                StreamAuth = oauth = new oAuthDailyMotion(this);
            }

            // Detaches the base form's username handlers, because here the username comes from
            // oauth and not from typing.
            txtUsername.Validated -= txtUsername_Validated;
            txtUsername.TextChanged -= this.txtUsername_TextChanged;
            // Styles lblAuthorize as a button and routes its clicks to the authorize/deauthorize
            // toggle.
            SetDefaultButtonBehavior(lblAuthorize);
            lblAuthorize.Click += this.btnGetAuth2_Click;

            ShowDeleteVideosButtonIfNeeded();
        }

        //dbg
        private void ShowDeleteVideosButtonIfNeeded()
        {
            // The button is visible only when a command-line argument matches the keyword.
            // Otherwise it stays hidden.
            var showBtnDeleteVideos = false;

            //check command line args if any
            const string exeArgsShowDeleteVideosButtonForDM = "showdeletevideosbuttonfordm";
            var commandLineArgs = Environment.GetCommandLineArgs(); //first arg is always exe's path
            for (var i = 1; i < commandLineArgs.Length; i++) {
                // The match is case-insensitive against the whole argument, optionally followed by
                // ":1". For example, "ShowDeleteVideosButtonForDM:1" matches, while
                // "showdeletevideosbuttonfordm:0" and "-showdeletevideosbuttonfordm" do not.
                if (System.Text.RegularExpressions.Regex.IsMatch(commandLineArgs[i], '^' + exeArgsShowDeleteVideosButtonForDM + "(:1)?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) {
                    showBtnDeleteVideos = true;
                    break;
                }
            }

            btnDeleteVideos.Visible = showBtnDeleteVideos;
        }

        /// <summary>
        /// Runs from the constructor. It hides the base ingest combo, which still serves as the
        /// data source that RefreshIngestList copies into cboIngestWithPing.
        /// </summary>
        private void SetPluginDefaults()
        {
            //hide ingest from earlier menus
            cboIngest.Visible = false;

            //disable audio preset options (service doesn't support setting audio kbitrate)
            DisableComboBox(cboAudioCodec);
        }

        /// <summary>
        /// Switches the combo back to normal drawing and removes the base preset handlers before
        /// disabling it, so the owner-draw preset rendering no longer applies to it.
        /// </summary>
        private void DisableComboBox(ComboBox comboBox)
        {
            comboBox.DrawMode = DrawMode.Normal;
            comboBox.DrawItem -= this.PresetComboBox_DrawItem;
            comboBox.DropDownClosed -= this.PresetComboBox_DropDownClosed;
            comboBox.Enabled = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so oauth and the UI exist before the
        /// wizard can run.
        /// </summary>
        public frmDailyMotion(ChannelPropsArgs args)
            : this()
        {
            // Run setup wizard if ShowWizardOnLoad is true

            var streaming = false;
            if (args != null)
            {
                isAdding = args.ShowWizardOnLoad;
                Host = args.AddinHost;
                Channel = args.Channel;
                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;

                // If the host property is missing or not a boolean, TryParse leaves streaming
                // false.
                bool.TryParse(Host.GetProperty("isstreaming"), out streaming);
                
                // Short-circuits: while streaming, the wizard is never shown and adding is
                // cancelled at once. Otherwise anything other than OK from the wizard also
                // cancels, by throwing to the caller.
                if ((args.ShowWizardOnLoad) && (streaming || (ShowWizardDialog((byte)AutoSetup.AUTOSETUP_MODE_ADD) != DialogResult.OK)))
                {
                    throw new ChannelPropsCanceledException("wizard cancelled by user.");
                }
            }

            // When args is null, streaming stays false and the wizard button is enabled.
            btnSetupWizard.Enabled = !streaming;
        }

        /// <summary>
        /// Null is ignored. A preinstalled channel is first overwritten with ChannelDefaults2, and
        /// then the buffer size is raised to the minimum for its bitrate.
        /// </summary>
        internal void CustomFixChannelSettings(Channel channel)
        {
            //reset channel settings if channel is preinstalled from xSDK Bin
            //or QuameLix won't allow us to set these settings back to Default (locked)
            if (channel == null) return;
            if (channel.IsPreInstalled)
            {
                channel.CopyFrom2(ChannelDefaults2);
            }

            FixBufferSize(channel);
        }

        /// <summary>
        /// Raises BufferSize to at least MaxBitrateToBufferSizeMultiplier times MaxBitrate and
        /// never lowers it. For example, with MaxBitrate "2500k" the minimum is the multiplier
        /// times 2500, written back with a "k" suffix.
        /// </summary>
        private void FixBufferSize(Channel channel)
        {
            decimal maxBitrate;
            // The "k" suffix is stripped before parsing. An unparsable value leaves maxBitrate at
            // 0, which makes the minimum 0 and leaves the buffer unchanged.
            decimal.TryParse(channel.MaxBitrate.Replace("k", ""), out maxBitrate);
            var minimalBufferSize = MaxBitrateToBufferSizeMultiplier * maxBitrate;

            decimal bufferSize;
            decimal.TryParse(channel.BufferSize.Replace("k", ""), out bufferSize);
            // An unparsable BufferSize parses as 0, so any positive minimum replaces it.
            if (bufferSize < minimalBufferSize)
            {
                channel.BufferSize = minimalBufferSize.ToString("0k");
            }
        }

        /// <summary>
        /// Returns the wizard's DialogResult. Only on OK does Channel take the wizard's channel.
        /// </summary>
        private DialogResult ShowWizardDialog(byte mode)
        {
            DialogResult dr;

            using (var autosetup = CreateAutoSetup(mode))
            {
                // Parents the wizard to this form when it is visible. Otherwise it uses the Owner,
                // and failing that, the host's main form (as during construction from the args
                // overload).
                var parentWindow = Visible ? (Form) this : (Owner ?? (Form) Host.CallFunction2("getmainform"));

                // Makes the wizard topmost whenever its parent is topmost, so it is not hidden
                // behind the parent.
                if (Win32.IsWindowTopMost(parentWindow.Handle))
                {
                    autosetup.TopMost = true;
                }

                dr = autosetup.ShowDialog(parentWindow);

                if (dr == DialogResult.OK)
                {
                    Channel = autosetup.Channel;

                    // Flags a refetch when either dropdown is still empty, so the next
                    // FetchChannels2 fills the videos and RefreshIngestList runs.
                    if (cboStreamChannel.Items.Count == 0 || cboIngestWithPing.Items.Count == 0)
                    {
                        fetchChannels = true;
                    }
                }
            }

            return dr;
        }

        /// <summary>
        /// Passes the form's current Host, Channel, DefaultCodec and icon, so the wizard starts
        /// from the same state as the form.
        /// </summary>
        private AutoSetup CreateAutoSetup(byte mode)
        {
            return new AutoSetup(this, pvDebug, devDebug)
            {
                Mode = mode,
                Host = Host,
                Channel = Channel,
                DefaultCodec = DefaultCodec,
                Icon = Icon,
                LinkColors = new LinkColors
                {
                    ActiveLinkColor = Color.SteelBlue,
                    LinkColor = Color.SteelBlue,
                    DisabledLinkColor = Color.CornflowerBlue,
                    VisitedLinkColor = Color.LightSteelBlue
                },
                UseDefaultStageResolution = UseDefaultStageResolution
            };
        }

        /// <summary>
        /// Sets programmaticChange for the duration of loading, so SetChannelToUi calls made while
        /// loading defer the port check instead of prompting at once.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            programmaticChange = true;
            base.OnLoad(e);
        }

        /// <summary>
        /// Clears the flag only after the form is shown. From then on, UI changes count as user
        /// actions.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            programmaticChange = false;
        }

        /// <summary>
        /// Restores the saved tokens, checks the port and fills the category list. It then loads
        /// the base UI, filters the codecs, refreshes the authorized state, and finally reselects
        /// the stored video with its fields.
        /// </summary>
        protected override void SetChannelToUi()
        {
            // The overlay covers the form until the using block ends, including on every early
            // return.
            using (new LoadingPanel(this))
            {
                //restore access tokens
                if (string.IsNullOrEmpty(oauth.Username))
                {
                    // If oauth has no username yet, it takes the one saved on Channel before
                    // loading the token credentials for that user.
                    oauth.Username = Channel.Username; //for migration from 1st ver
                }
                oauth.LoadTokenCredentials();

                try
                {
                    bool success = true;
                    // While loading, the port check is posted with BeginInvoke to run after the
                    // current message. In that case success stays true and loading continues
                    // without waiting for the result.
                    if (programmaticChange)
                    {
                        BeginInvoke(new MethodInvoker(() => CheckPort443(true)));
                    }
                    else
                    {
                        success = CheckPort443(true);
                    }

                    // A failed check returns early, but the finally block still filters the codecs
                    // and refreshes the authorized state.
                    if (!success) return;

                    //populate dropdown list, as soon as form is authorized (even when it was saved from config previously)

                    if (cboCategory.Items.Count == 0)
                    {
                        // Categories are fetched only once per form, when the combo is still
                        // empty.
                        RefreshCategoryList();
                    }

                    // After the base fills the controls, a "create new" selection keeps the video
                    // combo disabled.
                    base.SetChannelToUi();
                    if (IsCreateNewVideoSelected())
                    {
                        cboStreamChannel.Enabled = false;
                    }
                }
                catch (ApiBase.ApiException ex)
                {
                    // Any API failure during loading drops the authorization and reports the
                    // message. The finally block then shows the unauthorized UI.
                    oauth.Deauthorize();
                    ShowError(ex.Message);
                    return;
                }
                finally
                {
                    // hide DorteRo hw encoder
                    DisableDorteroEncoder();
                    // Overrides the Enabled value set inside DisableDorteroEncoder, using the
                    // filtered item count instead.
                    cboCodec.Enabled = cboCodec.Items.Count > 1;

                    RefreshUIAuthorizedState();
                }

                // A channel with no stream channel has no stored video to restore.
                if (String.IsNullOrEmpty(Channel.StreamChannel)) return;

                // Matches the stored oauth.VideoId against the fetched videos. If no video
                // matches, only the ingest is reset to automatic.
                var video = oauth.Videos.Values.FirstOrDefault(v => v.id == oauth.VideoId);
                if (video != null) //found video
                {
                    //fill in fields
                    cboStreamChannel.SelectedValue = video.url;
                    chkAutoRecord.Checked = video.live_auto_record;
                    cboCategory.SelectedValue = video.channel;
                    txtTitle.Text = video.title;
                    // Uses the auto label only when neither a fixed nor a preferred RTMP URL was
                    // saved. Otherwise it selects the saved PreferredRtmpUrl.
                    if (string.IsNullOrEmpty(Channel.RtmpUrl) && string.IsNullOrEmpty(Channel.PreferredRtmpUrl))
                    {
                        cboIngestWithPing.SelectedValue = AutoIngestLabel;
                    }
                    else
                    {
                        cboIngestWithPing.SelectedValue = Channel.PreferredRtmpUrl;
                    }
                }
                else //invalid
                {
                    cboIngestWithPing.SelectedValue = AutoIngestLabel;
                }
            }
        }

        /// <summary>
        /// Runs before the base fixes channel settings. A new channel only gets the codec filter;
        /// an edited channel gets defaults when it is missing, or a reset when it is preinstalled.
        /// </summary>
        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);

            if (!isEditing)
            {
                DisableDorteroEncoder();
                return;
            }

            // Without a channel, editing starts from a clone of the defaults, which skips the
            // preinstalled check.
            if (Channel == null)
            {
                Channel = ChannelDefaults2.Clone();
                return;
            }

            if (Channel.IsPreInstalled)
            {
                Channel.CopyFrom2(ChannelDefaults2);
            }
        }

        /// <summary>
        /// Does nothing unless the DISABLEAVMH264FORDM setting is on. Otherwise it removes codecs
        /// with the DorteRoHwEncoderKey prefix from the codec combo and from the default.
        /// </summary>
        private void DisableDorteroEncoder()
        {
            if (!DisableAVMH264) return;

            // Copies vCodecs into a new dictionary without the prefixed keys. vCodecs itself is
            // not changed.
            var filteredCodecs = vCodecs.Where(kvp => !kvp.Key.StartsWith(DorteRoHwEncoderKey)).ToDictionary(k => k.Key, v => v.Value);
            // The first remaining key becomes the default. If every codec was filtered out, it is
            // null.
            DefaultCodec = filteredCodecs.Keys.FirstOrDefault();

            // Only an exact key match is replaced. A channel codec that merely starts with the
            // prefix is kept, even though the combo no longer lists it.
            if (Channel != null && Channel.VCodec == DorteRoHwEncoderKey)
            {
                Channel.VCodec = DefaultCodec;
            }

            if (cboCodec != null)
            {
                cboCodec.BeginUpdate();
                // Rebinding through a BindingSource with Key and Value members shows the codec
                // names while SelectedValue carries the keys.
                cboCodec.DataSource = new BindingSource {DataSource = filteredCodecs};
                cboCodec.ValueMember = "Key";
                cboCodec.DisplayMember = "Value";
                cboCodec.EndUpdate();

                cboCodec.SelectedValue = Channel != null ? Channel.VCodec : DefaultCodec;

                // If the wanted key is not in the filtered list, SelectedIndex is -1, and the
                // default codec is put in as the text instead.
                if (cboCodec.SelectedIndex < 0)
                {
                    cboCodec.Text = DefaultCodec;
                }

                // Compares against the unfiltered vCodecs count. SetChannelToUi recomputes this
                // value afterwards from the combo's items.
                cboCodec.Enabled = vCodecs.Count > 1;
            }
        }

        /// <summary>
        /// Both shorter overloads end in the optional-parameter version, with this form as the
        /// owner and its title as the caption.
        /// </summary>
        internal void ShowError(string message)
        {
            ShowError(this, message, Text);
        }

        internal void ShowError(IWin32Window owner, string message, string title)
        {
            ShowError(message, title, owner);
        }

        /// <summary>
        /// Displays an error message box to the user. If title is not specified, defaults to Form's title.
        /// </summary>
        internal DialogResult ShowError(string message, string title = null, IWin32Window owner = null,
            MessageBoxButtons mbb = MessageBoxButtons.OK, MessageBoxIcon mbi = MessageBoxIcon.Exclamation)
        {
            // A null or empty title falls back to the form's Text, so every error box carries a
            // caption.
            return frmMessageBox.Show(owner, message, String.IsNullOrEmpty(title) ? Text : title, mbb, mbi);
        }

        /// <summary>
        /// Shows the error in Response object as an error message to the user.
        /// Message box's title is this form's title.
        /// </summary>
        /// <param name="obj">A Response object as returned by ApiBase.HttpSendGet/HttpSendPost.</param>
        /// <param name="defaultMessage">The message to display if Response object does not contain a valid error message.</param>
        internal void ShowErrorForResponse(Response obj, string defaultMessage)
        {
            // The message is written to the debug view as well as shown. If the response carries
            // no usable error, defaultMessage is used.
            string errMsg = GetErrorForResponse(obj, defaultMessage);
            ApiBase.Utility.WriteToDebugView(errMsg);

            ShowError(errMsg);
        }

        /// <summary>
        /// Static, so code without a form instance can get the same message text.
        /// </summary>
        internal static string GetErrorForResponse(Response obj, string defaultMessage)
        {
            return ResponseHelper.GetErrorMessageOrDefault(obj, defaultMessage);
        }

        /// <summary>
        /// Runs before the base validation. It fails when oauth is not authorized or no video is
        /// chosen, and only then checks port 443.
        /// </summary>
        protected override bool OnBeforeValidate()
        {
            //fix spaces before and after title field
            txtTitle.Text = txtTitle.Text.Trim();

            txtPassword.Text = "0"; //workaround for base.Validate

            // The base result can be overwritten with false by the checks below, but they never
            // turn it back to true.
            var success = base.OnBeforeValidate();

            //check if we are authorized

            if (!oauth.CheckAuthorizationState())
            {
                success = false;
            }
            //check if stream channel is empty

            else if (cboStreamChannel.Text.Length == 0)
            {
                frmMessageBox.Show(this, String.Format(GetLocalizedText("StreamChannelIsEmpty"), MenuName), Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                cboStreamChannel.Focus();
                success = false;
            }

            // Because of the short-circuit, the port check and its prompt run only when every
            // earlier check passed.
            success = success && CheckPort443(true);

            return success;
        }

        /// <summary>
        /// After the base validation passes, it creates or updates the live video. Any API error
        /// becomes a message box and a false result, so the form does not save.
        /// </summary>
        protected override bool OnAfterValidate()
        {
            var success = true;

            if (!base.OnAfterValidate())
            {
                return false;
            }

            try
            {
                // IsCreateNewVideoSelected decides between creating a new video and updating
                // ActiveVideo.
                SaveVideoDetails(IsCreateNewVideoSelected());
            }
            catch (ApiBase.ApiException ex)
            {
                var errMsg = ex.Message;

                var dmEx = ex as DMApiException;
                if (dmEx != null && dmEx.ErrorResponse is Response<Video>)
                {
                    var errResponse = (Response<Video>) dmEx.ErrorResponse;
                    var videoResult = errResponse.result;
                    if (videoResult != null && videoResult.access_error != null)
                    {
                        // TryGetValue sets errMsg to null when the "message" key is missing, so
                        // the generic text below is shown instead.
                        videoResult.access_error.TryGetValue("message", out errMsg);
                    }
                    else if (errResponse.error != null)
                    {
                        // A missing-or-invalid-parameter error whose message mentions "title" is
                        // shown as the localized empty-title message.
                        var errResponseError = errResponse.error.code;
                        if (errResponseError == ErrorCode.ParameterMissingOrInvalid &&
                            errResponseError.HasValue &&
                            errResponse.error.message.Contains("title"))
                        {
                            //DM seems to parse title=".." even when there's no title. The result is an empty string title.
                            errMsg = GetLocalizedText("TitleIsEmpty");
                        }
                    }
                }

                // Falls back to a fixed English message when no text could be taken from the
                // exception.
                ShowError(String.IsNullOrEmpty(errMsg) ? "There was an error trying to create or access your live video." : errMsg);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Sends one POST with the video fields. For an existing video only the changed fields are
        /// added. It then updates the dropdown when a new video was created or the title changed.
        /// </summary>
        private void SaveVideoDetails(bool isNewVideo)
        {
            var priv = false;
            var requestTitleChange = false;
            var title = txtTitle.Text;
            var cat = Convert.ToString(cboCategory.SelectedValue);

            // These entries go with every request. "fields" names the properties the service
            // should return, so the Video result carries live_publish_url, url and
            // live_auto_record.
            var fields = new Dictionary<string, object>
                {
                    {"mode", "live"},
                    {"private", priv},
                    {"published", true},
                    {
                        "fields",
                        "access_error,channel,id,live_publish_url,mode,private,published,status,title,url,live_auto_record"
                    }
                };

            string uri;

            // A new video is posted to the user's video collection with all editable fields. The
            // title is also sent as its tags.
            if (isNewVideo)
            {
                uri = "me/videos";
                // Chained assignment: "tags" and "title" both get the title text.
                fields["title"] = fields["tags"] = title;
                fields["channel"] = cat;
                fields["private"] = priv;
                fields["auto_record"] = chkAutoRecord.Checked;
            }
            else
            {
                uri = "video/" + ActiveVideo.id;
                // Compared against the title loaded for the active video. If they differ, the
                // dropdown entry is rebuilt after the call.
                requestTitleChange = title != ActiveVideo.title;

                //only update title if it's changed
                if (requestTitleChange)
                {
                    fields["title"] = fields["tags"] = title;
                }

                // only update category if it's changed
                if (cat != ActiveVideo.channel)
                {
                    fields["channel"] = cat;
                }

                // only update is_private if it's changed
                // private == null or different
                if (priv != ActiveVideo.@private)
                {
                    // The "private" entry is already in the base fields, so this assignment
                    // re-sets the same value.
                    fields["private"] = priv;
                }

                // only update auto_record if it's changed
                if (ActiveVideo.live_auto_record != chkAutoRecord.Checked)
                {
                    fields["auto_record"] = chkAutoRecord.Checked;
                }
            }

            // Calls the API with a token refresh. Failures surface as ApiBase.ApiException, which
            // OnAfterValidate catches.
            var videoResult = 
                oauth.CallAuthorizedMethodWithRefresh<Video>(uri, fields, "POST");

            // A changed category or auto-record flag alone does not touch the dropdown, because
            // the entry text holds only the id and the title.
            if (isNewVideo)
            {
                AddNewVideoToDropdown(videoResult);
            }
            else if (requestTitleChange)
            {
                UpdateVideoInDropdown(videoResult);
            }
        }

        /// <summary>
        /// Registers the created video in oauth.Videos. It then rebuilds the dropdown with the new
        /// video at the top and without the create-new entry, and selects it.
        /// </summary>
        private void AddNewVideoToDropdown(Video video)
        {
            // The video is added under its id so that later lookups by VideoId find it.
            oauth.Videos.Add(video.id, video);
            var newTitle = GetUniqueTitle(video);

            var dataSource = new BindingSource { DataSource = cboStreamChannel.DataSource };
            var list = dataSource.List.OfType<KeyValuePair<string, string>>().ToList();

            // Remove "Create new Live Video"
            list.RemoveAll(kvp => CreateNewVideoLabel.Equals(kvp.Key));

            // Add a new one
            list.Insert(0, new KeyValuePair<string, string>(newTitle, video.url));
            var bindingSource = new BindingSource { DataSource = list };

            cboStreamChannel.BeginUpdate();
            cboStreamChannel.DataSource = bindingSource;
            cboStreamChannel.EndUpdate();

            // Setting the text to "id - title" selects the new entry by its display text.
            cboStreamChannel.Text = newTitle;
        }

        /// <summary>
        /// Replaces the video in oauth.Videos while keeping its position, then renames its dropdown
        /// entry to the new "id - title" and selects it.
        /// </summary>
        private void UpdateVideoInDropdown(Video video)
        {
            // Rebuilding through a list keeps the dictionary's entry order, with only the one
            // value replaced.
            var videoList = oauth.Videos.ToList();
            var index = videoList.FindIndex(kvp => kvp.Key.Equals(video.id));
            videoList[index] = new KeyValuePair<string, Video>(video.id, video);
            oauth.Videos = videoList.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            var newTitle = GetUniqueTitle(video);

            var dataSource = new BindingSource { DataSource = cboStreamChannel.DataSource };
            var list = dataSource.List.OfType<KeyValuePair<string, string>>().ToList();

            // Entries are found by their text starting with the id, since GetUniqueTitle puts the
            // id first.
            var indexItem = list.FindIndex(kvp => kvp.Key.StartsWith(video.id));
            if (indexItem >= 0)
            {
                list[indexItem] = new KeyValuePair<string, string>(newTitle, video.url);
            }

            // An entry not found above goes right after the create-new label. If that label is
            // absent, FindIndex gives -1, so the entry lands at index 0.
            if (indexItem < 0)
            {
                list.Insert(list.FindIndex(kvp => CreateNewVideoLabel.Equals(kvp.Key)) + 1, new KeyValuePair<string, string>(newTitle, video.url));
            }
            var bindingSource = new BindingSource { DataSource = list };

            cboStreamChannel.BeginUpdate();
            cboStreamChannel.DataSource = bindingSource;
            cboStreamChannel.EndUpdate();

            cboStreamChannel.Text = newTitle;
        }
        
        /// <summary>
        /// Runs the base save first. Then the active video's id, title, category and url go into
        /// Channel, followed by the ingest choice, and oauth's user data is saved last.
        /// </summary>
        protected override void Save()
        {
            base.Save();

            if (Channel != null)
            {
                // Stores the id so that SetChannelToUi and the stats fetch can find this video
                // later.
                oauth.VideoId = ActiveVideo.id;

                if (IsCreateNewVideoSelected())
                {
                    // Only a newly created video renames the channel, for example "DailyMotion -
                    // <id> - <title>".
                    Channel.Name = _serviceName + " - " + ActiveVideo.id + " - " + ActiveVideo.title;
                }

                // Builds the display name as menu name, username, category and title joined by " -
                // ", before SetChannelDisplayName is applied.
                Channel.DisplayName = MenuName + " - " + Channel.Username + " - " + ActiveVideo.channel + " - " + ActiveVideo.title;
                Channel.Link = ActiveVideo.url;
                Channel.StreamChannel = ActiveVideo.title;

                SetChannelDisplayName(MenuName, Channel, true);

                var isDefaultLabel = DefaultIngestLabel.Equals(cboIngestWithPing.Text);
                var isAutoLabel = AutoIngestLabel.Equals(cboIngestWithPing.Text);

                // The auto entry and a missing selection both store an empty preferred URL, which
                // SetChannelToUi reads back as automatic.
                Channel.PreferredRtmpUrl = (cboIngestWithPing.SelectedValue == null || isAutoLabel)
                    ? "" : Convert.ToString(cboIngestWithPing.SelectedValue);

                // With the default entry, the RTMP URL comes from the video itself and not from
                // the ingest list.
                if (isDefaultLabel)
                {
                    Channel.RtmpUrl = ActiveVideo.GetDefaultRtmpUrl();
                }
            }

            // Runs even when Channel is null, so the token and user data are kept.
            oauth.SaveUserData();
        }

        //{authorize and deauthorize}
        private void btnGetAuth2_Click(object sender, EventArgs e)
        {
            // Toggles between authorized and deauthorized, and mirrors the resulting username and
            // password into Channel and the UI.
            oauth.ToggleAuthorization(this);
            Channel.Username = oauth.Username;
            txtUsername.Text = oauth.Username ?? string.Empty;
            txtPassword.Text = (oauth.Password ?? string.Empty);
            // Forces FetchChannels2 to reload the videos and, through the override, the ingest
            // list for the new account.
            fetchChannels = true;

            oauth.LoadTokenCredentials();
            FetchChannels2();
            RefreshUIAuthorizedState();
        }

        /// <summary>
        /// Switches the label and control states to match whether oauth holds a saved
        /// authorization. When it does not, it also clears the title and the auto-record box.
        /// </summary>
        private void RefreshUIAuthorizedState()
        {
            if (oauth.HasSavedAuthorization)
            {
                txtUsername.Text = oauth.Username;
                lblAuthorize.Text = GetLocalizedText("lblDeauthorize");
                cboStreamChannel.Enabled = true;
                cboIngestWithPing.Enabled = true;
            }
            else
            {
                txtUsername.Text = GetLocalizedText("lblClickAuthorize");
                lblAuthorize.Text = GetLocalizedText("btnAuthorize");
                txtTitle.Text = "";
                cboStreamChannel.Enabled = false;
                cboIngestWithPing.Enabled = false;
                chkAutoRecord.Checked = false;
            }
        }

        /// <summary>
        /// Runs the base channel fetch, then rebuilds the ingest list when a fetch was requested.
        /// </summary>
        protected override void FetchChannels2()
        {
            var fetchChannels = this.fetchChannels; //base.FetchChannels2() resets this.fetchChannels
            base.FetchChannels2();

            // Uses the copy taken before the base call, because the base resets the field.
            if (fetchChannels)
            {
                RefreshIngestList();
            }
        }

        /// <summary>
        /// Copies the key/value pairs from the hidden cboIngest into the ping combo and selects the
        /// auto entry.
        /// </summary>
        private void RefreshIngestList()
        {
            var bindingList = new BindingSource();
            // Wrapping the data source in a BindingSource gives a uniform List view, whatever
            // collection type cboIngest is bound to.
            bindingList.DataSource = cboIngest.DataSource;

            var ingestList =
                bindingList.List.OfType<KeyValuePair<string, string>>().ToDictionary(
                    p => p.Key, p => p.Value);

            // Stops pings for the old entries before the data source is replaced.
            cboIngestWithPing.killHiddenPings();

            cboIngestWithPing.BeginUpdate();
            cboIngestWithPing.DataSource = ingestList;
            cboIngestWithPing.EndUpdate();
            // Selects by text, so the auto entry is chosen whenever the list has one with that
            // label.
            cboIngestWithPing.Text = AutoIngestLabel;
        }

        /// <summary>
        /// Loads the categories from the API, showing their "name" and using their "id" as the
        /// value. The default category is then selected.
        /// </summary>
        private void RefreshCategoryList()
        {
            var bs = new BindingSource
            {
                DataSource = Api.GetCategoryList()
            };

            cboCategory.BeginUpdate();
            cboCategory.DisplayMember = "name";
            cboCategory.ValueMember = "id";
            cboCategory.DataSource = bs;
            cboCategory.EndUpdate();

            // If the loaded list has no id equal to DefaultCategoryKey, no category is selected.
            cboCategory.SelectedValue = DefaultCategoryKey;
        }

        /// <summary>
        /// Resolves the selected entry to a video: a blank video for the create-new entry, or else
        /// one whose id or url appears in the selected value. It then loads that video's fields,
        /// ingest URL and category.
        /// </summary>
        private void cboStreamChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            //find the selected video

            var video = IsCreateNewVideoSelected()
                ? new Video()
                {
                    title = string.Format("{0} Live", txtUsername.Text)
                }
                : oauth.Videos.Values.FirstOrDefault(v => Convert.ToString(cboStreamChannel.SelectedValue).Contains(v.id) || Convert.ToString(cboStreamChannel.SelectedValue).Contains(v.url));

            // The ingest combo is enabled on every selection, including the fallback path below.
            cboIngestWithPing.Enabled = true;

            // When no fetched video matches, the combo falls back to the create-new entry and
            // ActiveVideo keeps its previous value.
            if (video == null)
            {
                cboStreamChannel.Text = CreateNewVideoLabel;
                return;
            }

            // The video's own default RTMP URL becomes the value of the default-ingest entry.
            RefreshDefaultIngestUrl(video.GetDefaultRtmpUrl());

            //fill in fields
            txtTitle.Text = video.title ?? "";
            chkAutoRecord.Checked = video.live_auto_record;

            // Errors from setting the category are swallowed, so a category missing from the list
            // leaves the selection as it was.
            try
            {
                var category = video.channel;
                cboCategory.SelectedValue = string.IsNullOrEmpty(category) ? DefaultCategoryKey : category;
            }
            catch (Exception)
            {
            }

            // Assigned last, after all the fields are filled from the video.
            ActiveVideo = video;
        }

        /// <summary>
        /// Rebuilds the ping combo from cboIngest plus the default-ingest entry, which it adds or
        /// overwrites. Unlike RefreshIngestList, it does not change the selected text.
        /// </summary>
        private void RefreshDefaultIngestUrl(string defaultIngestUrl)
        {
            var bindingList = new BindingSource();
            bindingList.DataSource = cboIngest.DataSource;

            var ingestList =
                bindingList.List.OfType<KeyValuePair<string, string>>().ToDictionary(
                    p => p.Key, p => p.Value);
            // The indexer adds the label when it is missing and replaces its value when it exists.
            ingestList[DefaultIngestLabel] = defaultIngestUrl;

            cboIngestWithPing.killHiddenPings();

            cboIngestWithPing.BeginUpdate();
            cboIngestWithPing.DataSource = ingestList;
            cboIngestWithPing.EndUpdate();
        }

        /// <summary>
        /// An exact text comparison. Any other text, including an empty one, counts as an existing
        /// video.
        /// </summary>
        private bool IsCreateNewVideoSelected()
        {
            return CreateNewVideoLabel.Equals(cboStreamChannel.Text);
        }

        /// <summary>
        /// Produces the dropdown text, for example "abc123 - Morning show". UpdateVideoInDropdown
        /// relies on the id coming first.
        /// </summary>
        internal string GetUniqueTitle(Video video)
        {
            return string.Format("{0} - {1}", video.id, video.title);
        }

        //Make Drop down list readonly
        private void comboBoxPing1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking every key press as handled stops typing from changing the ingest text.
            e.Handled = true;
        }

        /// <summary>
        /// Pushes the current UI into Channel, runs the wizard in edit mode, and on OK reloads the
        /// UI from the wizard's channel.
        /// </summary>
        private void btnSetupWizard_Click(object sender, EventArgs e)
        {
            cboIngestWithPing.killHiddenPings();

            // Without this step the wizard would start from the channel as last loaded and lose
            // unsaved edits.
            SetChannelFromUi();

            // Recorded so a cancelled wizard can undo an authorization it made.
            bool wasAuthorized = oauth.HasSavedAuthorization;
            if (ShowWizardDialog((byte)AutoSetup.AUTOSETUP_MODE_EDIT) == DialogResult.OK)
            {
                // The flag makes SetChannelToUi defer the port check with BeginInvoke, as it does
                // during loading.
                programmaticChange = true;
                SetChannelToUi();
                programmaticChange = false;
            }
            else
            {
                // True only when the wizard authorized an account that was not authorized before.
                // Toggling then deauthorizes it again.
                var authorize = (wasAuthorized == false) && (oauth.HasSavedAuthorization == true);
                if (authorize == true)
                {
                    oauth.ToggleAuthorization(this);
                }
            }
        }

        /// <summary>
        /// Gives a label the look and mouse behaviour of the form's image buttons through the base
        /// lbl_ handlers.
        /// </summary>
        private void SetDefaultButtonBehavior(Control button)
        {
            button.BackgroundImage = Resources.button_bg;
            button.MouseDown += new MouseEventHandler(this.lbl_MouseDown);
            button.Leave += new EventHandler(this.lbl_Leave);
            button.MouseHover += new EventHandler(this.lbl_MouseHover);
            button.MouseLeave += new EventHandler(this.lbl_MouseLeave);
            button.MouseUp += new MouseEventHandler(this.lbl_MouseUp);
            button.Paint += new PaintEventHandler(this.lbl_Paint);
        }

        /// <summary>
        /// Provides the encoding dialog type for this service. The base form shows it.
        /// </summary>
        protected override VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            return new VecOverridableDefaults();
        }

        //for Int
        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            // An internal wrapper that exposes the port check to other classes in this assembly.
            return CheckPort443(showPromptIfClosed);
        }

        /// <summary>
        /// Opens the delete dialog on all listed videos except the create-new entry. Afterwards it
        /// rebinds the dropdown to whatever the dialog leaves in its list.
        /// </summary>
        private void btnDeleteVideos_Click(object sender, EventArgs e)
        {
            // Reads the current dropdown pairs, whose keys are "id - title" and whose values are
            // urls.
            var dataSource = new BindingSource { DataSource = cboStreamChannel.DataSource };
            var videoList = dataSource.List.OfType<KeyValuePair<string, string>>().ToList();

            // Remove "Create new Live video" item
            videoList.RemoveAll(kvp => CreateNewVideoLabel.Equals(kvp.Key));

            // Check if there's any to delete
            if (videoList.Count > 0)
            {
                // Shown only when at least one real video is listed.
                using (var deleteVideosDialog = new DeleteVideos(videoList, oauth))
                {
                    deleteVideosDialog.ShowDialog(this);

                    if (deleteVideosDialog.DeletedCount > 0)
                    {
                        // If every video was deleted, the create-new entry is restored, so the
                        // dropdown never ends up empty.
                        if (deleteVideosDialog.VideoList.Count == 0)
                        {
                            // Add "Create new Live video" item back thru the list
                            deleteVideosDialog.VideoList.Add(new KeyValuePair<string, string>(CreateNewVideoLabel, ""));
                        }
                    
                        var bindingSource = new BindingSource { DataSource = deleteVideosDialog.VideoList };

                        cboStreamChannel.BeginUpdate();
                        cboStreamChannel.DataSource = bindingSource;
                        cboStreamChannel.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the dialog in custVec and hooks its field initialization, so a reset can set the
        /// buffer from this form's bitrate.
        /// </summary>
        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);
            vec.AfterInitFields = OnAfterInitFields;
            custVec = vec;
        }

        private VideoEncodingConfig custVec;

        /// <summary>
        /// On reset, sets both buffer fields to numMaxBitrate2 times
        /// MaxBitrateToBufferSizeMultiplier, the same rule FixBufferSize uses. For example, a 3000
        /// bitrate gives a buffer of 3000 times the multiplier.
        /// </summary>
        private void OnAfterInitFields(bool reset)
        {
            if (reset)
            {
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }

        internal bool DevDebug
        {
            get { return devDebug; }
        }

        private StreamMonitor monitor;

        public override bool SupportsAds { get { return true; } }

        /// <summary>
        /// Returns one monitor per form, whatever channelName is passed. The metrics handler is
        /// attached only when the monitor is first created.
        /// </summary>
        public override BriviRa.Quamelix.AddinFramework.IStreamStat CreateStreamMonitor(string channelName)
        {
            if (monitor == null)
            {
                monitor = new StreamMonitor(SupportsAds);
                monitor.SetFetchChannelMetricsHandler(OnFetchChannelMetrics);
            }

            return monitor;
        }

        /// <summary>
        /// Asks the API for stats on the saved VideoId and passes the audience to the monitor.
        /// Nothing is fetched while the viewer count is hidden.
        /// </summary>
        private void OnFetchChannelMetrics()
        {
            if (monitor == null || monitor.HideViewerCount)
            {
                return;
            }

            try
            {
                var jsonObj = Api.GetVideoStats(oauth.VideoId);

                monitor.SetViewerCount(jsonObj.audience);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed poll does not stop the monitor.
                WriteLogLine(ex.ToString());
            }
        }

        private static bool? askForGameName;
        /// <summary>
        /// Reads the ASKFORGAMENAMEDM setting once, passing false to CheckConfig, and caches it for
        /// all instances.
        /// </summary>
        public static bool AskForGameName
        {
            get
            {
                if (!askForGameName.HasValue)
                {
                    askForGameName = StaticClass.CheckConfig<bool>("ASKFORGAMENAMEDM", "askforgamenamedm", false);
                }
                return askForGameName.Value;
            }
        }

        /// <summary>
        /// Stops the ping combo's hidden pings whenever the form loses focus.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            cboIngestWithPing.killHiddenPings();
            base.OnDeactivate(e);
        }

        /// <summary>
        /// Stops the pings before the base closing logic runs.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            cboIngestWithPing.killHiddenPings();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Clears the logo image and the StreamAuth reference before disposing the designer
        /// components and the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            pictureBox1.Image = null;

            this.StreamAuth = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// While alive, covers the parent form with a full-size loading picture. Dispose removes
        /// and disposes that picture, so it is meant to be used in a using block.
        /// </summary>
        internal class LoadingPanel : IDisposable
        {
            private Form Parent;
            public LoadingPanel(Form parent)
            {
                Parent = parent;

                // Suspends layout around the add so the docked picture is laid out once.
                Parent.SuspendLayout();
                Parent.Controls.Add(LoadingIndicator);
                Parent.ResumeLayout();

                ShowLoadingIndicator();
            }

            protected virtual void ShowLoadingIndicator()
            {
                LoadingIndicator.BringToFront();
                LoadingIndicator.Show();
            }

            protected virtual void HideLoadingIndicator()
            {
                LoadingIndicator.Hide();
            }

            private PictureBox _loadingIndicator;
            /// <summary>
            /// Created on first use, taking the parent's back colour at that moment. Every later
            /// read returns the same instance.
            /// </summary>
            private PictureBox LoadingIndicator
            {
                get
                {
                    if (_loadingIndicator == null)
                    {
                        _loadingIndicator = new PictureBox()
                                                {
                                                    BackColor = Parent.BackColor,
                                                    Image = Resources.download,
                                                    SizeMode = PictureBoxSizeMode.CenterImage,
                                                    Dock = DockStyle.Fill
                                                };
                    }
                    return _loadingIndicator;
                }
            }

            /// <summary>
            /// Hides the picture, detaches its image and removes it from the parent, then disposes
            /// it.
            /// </summary>
            public void Dispose()
            {
                HideLoadingIndicator();

                Parent.SuspendLayout();
                LoadingIndicator.Image = null;
                Parent.Controls.Remove(LoadingIndicator);
                Parent.ResumeLayout();

                LoadingIndicator.Dispose();
            }
        }
    }
}
