using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using QuameLix.Localization.Localize;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The advanced video encoding dialog of a channel's settings. The caller fills the lists
    /// (cboPreset, cboResolution, cboFPS, cboAspectMode), sets the current values (codec, preset,
    /// quality, buffer, keyint, mode, cbr, abr, …) and the defaults (d_*), shows it, and reads the
    /// values back afterwards. The values are taken from the controls when the dialog closes in any
    /// way but Cancel. "Default" puts the d_* values back into the controls.
    /// While allowClose is set the dialog closes when it loses the focus, like a drop-down.
    /// Texts: "Not set" for a quality or buffer that doesn't apply, "default" for the key frame
    /// interval of the encoder's own choice, "" from GetFps for the stage's frame rate.
    /// </summary>
    public class VideoEncodingConfig : Form
    {
        private const string NotSet = "Not set";
        private const string DefaultKeyInt = "default";

        // Current values, read and written by the caller.
        public string codec = "0";
        public string preset = "";
        public string quality = NotSet;
        public string buffer = NotSet;
        public string keyint = DefaultKeyInt;
        public string mode = "CBR";
        public string param = "";
        public bool cbr;
        public bool abr;
        public bool twopass;
        public bool lookahead;
        public bool spatialaq;
        public bool temporalaq;
        public decimal bframes;

        // Defaults, put back by the Default link.
        public string d_preset = "";
        public string d_quality = NotSet;
        /// <summary>
        /// Like NotSet, "" does not parse as a number, so Default leaves both buffer controls as
        /// they are.
        /// </summary>
        public string d_buffer = "";
        public string d_keyint = DefaultKeyInt;
        public string d_mode = "CBR";
        public string d_param = "";
        public bool d_cbr;

        public bool isAdvancedPreset;
        public bool allowClose = true;

        /// <summary>
        /// Called after the controls were filled: false when the dialog opens, true after Default.
        /// </summary>
        public Action<bool> AfterInitFields;

        public ComboBoxEx2 cboPreset;
        public ComboBoxEx2 cboQuality;
        public ComboBoxEx2 cboResolution;
        public ComboBoxEx2 cboFPS;
        public ComboBoxEx2 cboAspectMode;
        public NumericUpDown numBuffer;
        public NumericUpDownEx2 numBuffer2;
        public NumericUpDown numKeyInt;
        public NumericUpDown numBFrames;
        public CheckBox chkCBR;
        public CheckBox cbAdaptiveBitrate;
        public CheckBox cbEnableLookAhead;
        public CheckBox cbTwoPass;
        public CheckBox cbSpatialAQ;
        public CheckBox cbTemporalAQ;
        public CheckBox cbExtraOption;
        public TextBox txtExtra;
        public Label lblAdaptiveBitrate;
        public Label lblMode;
        public Panel pnlDefault;
        public Label lblDefault;
        public Button btnOK;
        public Button btnCancel;

        private TableLayoutPanel tblFields;
        private string _fps = "";
        private bool _fpsSet;

        public VideoEncodingConfig()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            cboPreset = NewCombo("cboPreset");
            cboQuality = NewCombo("cboQuality");
            for (int q = 0; q <= 35; q++)
                cboQuality.Items.Add(q.ToString(CultureInfo.InvariantCulture));
            cboResolution = NewCombo("cboResolution");
            cboFPS = NewCombo("cboFPS");
            cboAspectMode = NewCombo("cboAspectMode");
            numBuffer = new NumericUpDown { Name = "numBuffer", Minimum = 0, Maximum = 28000, Increment = 10, Width = 90 };
            numBuffer2 = new NumericUpDownEx2 { Name = "numBuffer2", Minimum = 0, Maximum = 28000, Increment = 10, Width = 90 };
            numKeyInt = new NumericUpDown { Name = "numKeyInt", Minimum = 0, Maximum = 60, DecimalPlaces = 0, Width = 90 };
            numBFrames = new NumericUpDown { Name = "numBFrames", Minimum = 0, Maximum = 16, Width = 90 };
            chkCBR = new CheckBox { Name = "chkCBR", Text = "Strict CBR", AutoSize = true };
            lblAdaptiveBitrate = new Label { Name = "lblAdaptiveBitrate", Text = "Adaptive bitrate", AutoSize = true, Anchor = AnchorStyles.Left };
            cbAdaptiveBitrate = new CheckBox { Name = "cbAdaptiveBitrate", Text = "", AutoSize = true };
            cbEnableLookAhead = new CheckBox { Name = "cbEnableLookAhead", Text = "Look-ahead", AutoSize = true };
            cbTwoPass = new CheckBox { Name = "cbTwoPass", Text = "Two-pass", AutoSize = true };
            cbSpatialAQ = new CheckBox { Name = "cbSpatialAQ", Text = "Spatial AQ", AutoSize = true };
            cbTemporalAQ = new CheckBox { Name = "cbTemporalAQ", Text = "Temporal AQ", AutoSize = true };
            cbExtraOption = new CheckBox { Name = "cbExtraOption", Text = "Extra parameters", AutoSize = true };
            txtExtra = new TextBox { Name = "txtExtra", Width = 220 };
            lblMode = new Label { Name = "lblMode", AutoSize = true, Anchor = AnchorStyles.Left };
            lblDefault = new Label { Name = "lblDefault", Text = "Default", AutoSize = true, ForeColor = SystemColors.HotTrack, Cursor = Cursors.Hand, Font = new Font(Font, FontStyle.Underline) };
            pnlDefault = new Panel { Name = "pnlDefault", AutoSize = true, Cursor = Cursors.Hand };
            pnlDefault.Controls.Add(lblDefault);
            btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

            tblFields = new TableLayoutPanel { Name = "tblFields", ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            AddRow("lblPreset", "Preset", cboPreset);
            AddRow("lblQuality", "Quality", cboQuality);
            AddRow("lblModeTitle", "Mode", lblMode);
            AddRow(null, null, chkCBR);
            AddRow("lblBuffer", "Buffer (kb)", numBuffer);
            AddRow("lblBuffer2", "Buffer (kb)", numBuffer2);
            AddRow("lblKeyInt", "Key frame interval (s)", numKeyInt);
            AddRow("lblBFrames", "B-frames", numBFrames);
            tblFields.Controls.Add(lblAdaptiveBitrate);
            tblFields.Controls.Add(cbAdaptiveBitrate);
            AddRow(null, null, cbEnableLookAhead);
            AddRow(null, null, cbTwoPass);
            AddRow(null, null, cbSpatialAQ);
            AddRow(null, null, cbTemporalAQ);
            AddRow(null, null, cbExtraOption);
            AddRow(null, null, txtExtra);
            AddRow("lblResolution", "Resolution", cboResolution);
            AddRow("lblFPS", "Frame rate", cboFPS);
            AddRow("lblAspectMode", "Aspect", cboAspectMode);

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);
            buttons.Controls.Add(pnlDefault);
            tblFields.Controls.Add(buttons);
            tblFields.SetColumnSpan(buttons, 2);

            Controls.Add(tblFields);
            Name = "VideoEncodingConfig";
            Text = "Advanced encoding settings";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            chkCBR.CheckedChanged += (s, e) => UpdateEnabled();
            cbExtraOption.CheckedChanged += (s, e) => txtExtra.Enabled = cbExtraOption.Checked;
            lblDefault.Click += Default_Click;
            pnlDefault.Click += Default_Click;
            ResumeLayout(false);
            PerformLayout();
        }

        private static ComboBoxEx2 NewCombo(string name)
        {
            return new ComboBoxEx2 { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat, Width = 220 };
        }

        private void AddRow(string labelName, string labelText, Control control)
        {
            if (labelName != null)
                tblFields.Controls.Add(new Label { Name = labelName, Text = labelText, AutoSize = true, Anchor = AnchorStyles.Left });
            else
                tblFields.Controls.Add(new Label { AutoSize = true });
            tblFields.Controls.Add(control);
        }

        private bool IsSoftware
        {
            get { return codec == "0"; }
        }

        private bool IsNvenc
        {
            get { return codec == "3"; }
        }

        private bool IsVbr
        {
            get { return string.Equals(mode, "VBR", StringComparison.InvariantCultureIgnoreCase); }
        }

        /// <summary>
        /// Selects the frame rate whose value matches fps ("" or "0" for the stage's rate).
        /// </summary>
        public void SetFps(string fps)
        {
            // A null fps is stored as "", which stands for the stage's rate.
            _fps = fps ?? "";
            _fpsSet = true;
            SelectFps();
        }

        /// <summary>
        /// The chosen frame rate, "" when the stage's rate is chosen.
        /// </summary>
        public string GetFps()
        {
            // Without a selection or usable value, the dialog returns the last rate that was set
            // or committed.
            var value = cboFPS.SelectedValue;
            if (value == null)
                return _fps;
            decimal fps;
            if (!decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out fps))
                return _fps;
            // 0 stands for the stage's rate. A value of "0.00" gives "", and "29.97" gives
            // "29.97".
            return fps == 0M ? "" : fps.ToString(CultureInfo.InvariantCulture);
        }

        private void SelectFps()
        {
            if (cboFPS.Items.Count == 0)
                return;
            decimal wanted;
            if (!decimal.TryParse(_fps, NumberStyles.Float, CultureInfo.InvariantCulture, out wanted))
                wanted = 0M;
            for (int i = 0; i < cboFPS.Items.Count; i++)
            {
                // Each item is selected in turn to read its value, so selection changes fire along
                // the way. An fps that doesn't parse counts as 0, and with no match the first item
                // is chosen.
                cboFPS.SelectedIndex = i;
                decimal value;
                if (decimal.TryParse(Convert.ToString(cboFPS.SelectedValue, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value == wanted)
                    return;
            }
            cboFPS.SelectedIndex = 0;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Filled before the Load handlers run, so they see the values.
            Localizer.LocalizeControls(this, Localizer.ResourceManagers);
            // SetFps finds nothing while the list is still empty, so it is repeated here once the
            // caller has filled the list.
            if (_fpsSet)
                SelectFps();
            InitFields(false);
            base.OnLoad(e);
        }

        private void Default_Click(object sender, EventArgs e)
        {
            InitFields(true);
        }

        /// <summary>
        /// Fills the controls from the current values, or from the defaults when reset is set.
        /// </summary>
        private void InitFields(bool reset)
        {
            var p = reset ? d_preset : preset;
            var q = reset ? d_quality : quality;
            var b = reset ? d_buffer : buffer;
            var k = reset ? d_keyint : keyint;
            var m = reset ? d_mode : mode;
            var x = reset ? d_param : param;
            var strict = reset ? d_cbr : cbr;
            // On reset the default mode replaces mode, so IsVbr here and in CommitFields follows
            // it.
            mode = m;

            if (!string.IsNullOrEmpty(p))
            {
                cboPreset.SelectedValue = p;
                // An unknown preset falls back to the first item.
                if (cboPreset.SelectedIndex < 0 && cboPreset.Items.Count > 0)
                    cboPreset.SelectedIndex = 0;
            }

            int qv;
            // The items are 0 to 35 in order, so index equals value ("23" selects 23). "Not set"
            // or a value out of range clears the selection.
            cboQuality.SelectedIndex = int.TryParse(q, out qv) && qv >= 0 && qv < cboQuality.Items.Count ? qv : -1;

            decimal bv;
            // A buffer that doesn't parse leaves both controls unchanged.
            if (decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out bv))
            {
                numBuffer.Value = Clamp(numBuffer, bv);
                numBuffer2.Value = Clamp(numBuffer2, bv);
            }

            decimal kv;
            // "default" does not parse and becomes 0, which CommitFields turns back into
            // "default".
            numKeyInt.Value = decimal.TryParse(k, NumberStyles.Float, CultureInfo.InvariantCulture, out kv) ? Clamp(numKeyInt, kv) : 0M;

            lblMode.Text = IsVbr ? "VBR" : "CBR";
            chkCBR.Checked = strict;
            // These settings have no d_* values, so Default keeps what the user set.
            if (!reset)
            {
                cbAdaptiveBitrate.Checked = abr;
                cbEnableLookAhead.Checked = lookahead;
                cbTwoPass.Checked = twopass;
                cbSpatialAQ.Checked = spatialaq;
                cbTemporalAQ.Checked = temporalaq;
                numBFrames.Value = Clamp(numBFrames, bframes);
            }
            txtExtra.Text = x ?? "";
            cbExtraOption.Checked = !string.IsNullOrEmpty(x);
            txtExtra.Enabled = cbExtraOption.Checked;

            numBuffer.Visible = IsSoftware;
            numBuffer2.Visible = !IsSoftware;
            cbEnableLookAhead.Visible = cbTwoPass.Visible = cbSpatialAQ.Visible = cbTemporalAQ.Visible = IsNvenc;
            // B-frames are hidden for software and for codec "1".
            numBFrames.Visible = !IsSoftware && codec != "1";
            UpdateEnabled();

            // The callback runs after visibility and enabled states are set, so it can override
            // them.
            if (AfterInitFields != null)
                AfterInitFields(reset);
        }

        private void UpdateEnabled()
        {
            // Quality applies to VBR only; strict CBR to CBR only.
            cboQuality.Enabled = IsVbr && cboQuality.Items.Count > 0;
            chkCBR.Enabled = !IsVbr;
        }

        private static decimal Clamp(NumericUpDown num, decimal value)
        {
            return value < num.Minimum ? num.Minimum : value > num.Maximum ? num.Maximum : value;
        }

        /// <summary>
        /// Copies the controls into the values.
        /// </summary>
        private void CommitFields()
        {
            if (cboPreset.SelectedValue != null)
                preset = Convert.ToString(cboPreset.SelectedValue, CultureInfo.InvariantCulture);
            else if (cboPreset.SelectedIndex >= 0)
                preset = cboPreset.Text;

            // In VBR with no selection, the previous quality is kept. In CBR, quality is always
            // NotSet.
            quality = IsVbr && cboQuality.SelectedIndex >= 0 ? cboQuality.Text : (IsVbr ? quality : NotSet);

            // Only the buffer control that is shown for this codec is read. The value is written
            // without decimals, e.g. "2500".
            var bufferValue = IsSoftware ? numBuffer.Value : numBuffer2.Value;
            buffer = bufferValue.ToString("0", CultureInfo.InvariantCulture);

            keyint = numKeyInt.Value == 0M ? DefaultKeyInt : numKeyInt.Value.ToString(CultureInfo.InvariantCulture);
            // Strict CBR is cleared in VBR even if the box stayed checked.
            cbr = !IsVbr && chkCBR.Checked;
            abr = cbAdaptiveBitrate.Checked;
            lookahead = cbEnableLookAhead.Checked;
            twopass = cbTwoPass.Checked;
            spatialaq = cbSpatialAQ.Checked;
            temporalaq = cbTemporalAQ.Checked;
            bframes = numBFrames.Value;
            param = cbExtraOption.Checked ? txtExtra.Text : "";
            _fps = GetFps();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Closing on focus loss keeps the edits, since DialogResult is not Cancel then.
            if (allowClose && Visible && !IsDisposed)
                Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base handlers run first so they can veto the close. A vetoed close commits
            // nothing.
            base.OnFormClosing(e);
            if (!e.Cancel && DialogResult != DialogResult.Cancel)
                CommitFields();
        }
    }
}
