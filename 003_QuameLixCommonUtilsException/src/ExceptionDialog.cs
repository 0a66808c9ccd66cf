using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuameLix.CommonUtils.Exception
{
    /// <summary>
    /// Tells the user what happened, how they are affected and what they can do, with the technical
    /// details behind "More details", and the buttons and icon of a message box.
    /// </summary>
    public partial class ExceptionDialog : Form
    {
        /// <summary>
        /// Which button is the default one; Default is the first, as in a message box.
        /// </summary>
        public enum UserErrorDefaultButton
        {
            /// <summary>
            /// Default and Button1 both select the first visible button.
            /// </summary>
            Default = 0,
            Button1 = 1,
            Button2 = 2,
            Button3 = 3
        }

        public MessageBoxButtons DialogButtons { get; set; } = MessageBoxButtons.OK;

        public MessageBoxIcon DialogIcon { get; set; } = MessageBoxIcon.None;

        public UserErrorDefaultButton DialogDefaultButton { get; set; } = UserErrorDefaultButton.Default;

        private int collapsedHeight;

        public ExceptionDialog()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            SetupIcon();
            SetupButtons();
            // Taken before the details are shown, since txtMore starts hidden. Collapsing returns
            // to this height.
            collapsedHeight = ClientSize.Height;
            base.OnLoad(e);
        }

        private void SetupIcon()
        {
            Icon icon = null;
            switch (DialogIcon)
            {
                case MessageBoxIcon.Error: // also Hand and Stop
                    icon = SystemIcons.Error;
                    break;
                case MessageBoxIcon.Question:
                    icon = SystemIcons.Question;
                    break;
                case MessageBoxIcon.Exclamation: // also Warning
                    icon = SystemIcons.Warning;
                    break;
                case MessageBoxIcon.Information: // also Asterisk
                    icon = SystemIcons.Information;
                    break;
            }
            // None, or any icon not listed above, hides the picture box.
            picIcon.Visible = icon != null;
            if (icon != null)
                picIcon.Image = icon.ToBitmap();
        }

        private void SetupButtons()
        {
            Tuple<string, DialogResult>[] buttons;
            switch (DialogButtons)
            {
                case MessageBoxButtons.OKCancel:
                    buttons = new[] { Btn("OK", DialogResult.OK), Btn("Cancel", DialogResult.Cancel) };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    buttons = new[] { Btn("&Abort", DialogResult.Abort), Btn("&Retry", DialogResult.Retry), Btn("&Ignore", DialogResult.Ignore) };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    buttons = new[] { Btn("&Yes", DialogResult.Yes), Btn("&No", DialogResult.No), Btn("Cancel", DialogResult.Cancel) };
                    break;
                case MessageBoxButtons.YesNo:
                    buttons = new[] { Btn("&Yes", DialogResult.Yes), Btn("&No", DialogResult.No) };
                    break;
                case MessageBoxButtons.RetryCancel:
                    buttons = new[] { Btn("&Retry", DialogResult.Retry), Btn("Cancel", DialogResult.Cancel) };
                    break;
                default:
                    buttons = new[] { Btn("OK", DialogResult.OK) };
                    break;
            }

            // The buttons are filled from the right, so the last one always sits at the edge.
            Button[] controls = { btn1, btn2, btn3 };
            // E.g. YesNo: 3 - 2 = 1, so btn1 is hidden, btn2 is Yes and btn3 is No.
            int skip = controls.Length - buttons.Length;
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Visible = i >= skip;
            }
            Button[] used = new Button[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                used[i] = controls[skip + i];
                used[i].Text = buttons[i].Item1;
                used[i].DialogResult = buttons[i].Item2;
            }

            // Default (0) and Button1 (1) give index 0. Button3 with only two buttons gives 2,
            // which is out of range, so it falls back to 0.
            int defaultIndex = Math.Max(0, (int)DialogDefaultButton - 1);
            if (defaultIndex >= used.Length)
                defaultIndex = 0;
            AcceptButton = used[defaultIndex];
            ActiveControl = used[defaultIndex];

            Button cancel = Array.Find(used, b => b.DialogResult == DialogResult.Cancel);
            // Escape maps to Cancel, or to the only button. YesNo and AbortRetryIgnore get no
            // cancel button.
            CancelButton = cancel ?? (used.Length == 1 ? used[0] : null);
        }

        private static Tuple<string, DialogResult> Btn(string text, DialogResult result)
        {
            return Tuple.Create(text, result);
        }

        private void btnMore_Click(object sender, EventArgs e)
        {
            txtMore.Visible = !txtMore.Visible;
            btnMore.Text = txtMore.Visible ? "Fewer details" : "More details";
            // Expanded height is txtMore.Bottom + 12, i.e. 327 + 220 + 12 = 559.
            ClientSize = new Size(ClientSize.Width, txtMore.Visible ? txtMore.Bottom + 12 : collapsedHeight);
        }
    }
}
