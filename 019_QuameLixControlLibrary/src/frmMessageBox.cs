using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QuameLix.Localization.Localize;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The client's message box. Like MessageBox.Show, plus: the text may be a localisation key (its
    /// text is shown when Localizer knows it), "{name}" placeholders are filled from otherParams
    /// ("name=value&amp;other=value", values URL-escaped), and "[label](http://…)" becomes a link
    /// that opens in the browser.
    /// </summary>
    public class frmMessageBox : Form
    {
        private static readonly Regex LinkRegex = new Regex(@"\[(?<label>[^\]]+)\]\((?<url>[^)\s]+)\)");

        private readonly PictureBox picIcon;
        private readonly LinkLabel lblMessage;
        private readonly FlowLayoutPanel pnlButtons;

        public frmMessageBox()
        {
            picIcon = new PictureBox { Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.CenterImage, Margin = new Padding(12, 12, 6, 6) };
            lblMessage = new LinkLabel { AutoSize = true, MaximumSize = new Size(420, 0), Margin = new Padding(6, 12, 12, 12), LinkBehavior = LinkBehavior.HoverUnderline };
            lblMessage.LinkClicked += lblMessage_LinkClicked;
            pnlButtons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(6) };

            var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.Controls.Add(picIcon, 0, 0);
            table.Controls.Add(lblMessage, 1, 0);
            table.Controls.Add(pnlButtons, 0, 1);
            table.SetColumnSpan(pnlButtons, 2);

            Controls.Add(table);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Without otherParams, any "{name}" in the text is shown as written.
        /// </summary>
        public static DialogResult Show(string text, string caption = null, MessageBoxButtons? buttons = null, MessageBoxIcon? icon = null, MessageBoxDefaultButton? defaultButton = null)
        {
            return Show(null, text, caption, null, buttons, icon, defaultButton);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption = null, MessageBoxButtons? buttons = null, MessageBoxIcon? icon = null, MessageBoxDefaultButton? defaultButton = null)
        {
            return Show(owner, text, caption, null, buttons, icon, defaultButton);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, string otherParams, MessageBoxButtons? buttons = null, MessageBoxIcon? icon = null, MessageBoxDefaultButton? defaultButton = null)
        {
            // ShowDialog does not dispose the form, so the using block does it once the answer is
            // known.
            using (var box = new frmMessageBox())
            {
                box.Text = caption ?? string.Empty;
                // Placeholders are filled before links are parsed, so a parameter value can itself
                // carry "[label](url)" and become a link.
                box.SetMessage(FormatMessage(text, otherParams));
                box.SetIcon(icon.GetValueOrDefault(MessageBoxIcon.None));
                box.SetButtons(buttons.GetValueOrDefault(MessageBoxButtons.OK), defaultButton.GetValueOrDefault(MessageBoxDefaultButton.Button1));
                // CenterParent has nothing to centre on without an owner, so the box is centred on
                // the screen instead.
                if (owner == null)
                    box.StartPosition = FormStartPosition.CenterScreen;
                return owner == null ? box.ShowDialog() : box.ShowDialog(owner);
            }
        }

        /// <summary>
        /// The full form. style names the box's look (the client has one, 1); otherButtons adds
        /// buttons ("|"-separated labels) after the standard ones; helpRequested shows a Help
        /// button; sresult receives the text of the button that closed the box (null for the close
        /// box); closeButtonResult, when given, is the answer of the close box.
        /// </summary>
        public static DialogResult Show(int style, IWin32Window owner, string text, string caption, string otherParams, MessageBoxButtons? buttons, string otherButtons, MessageBoxIcon? icon, MessageBoxDefaultButton? defaultButton, bool topMost, HelpEventHandler helpRequested, object tag, ref string sresult, DialogResult? closeButtonResult)
        {
            using (var box = new frmMessageBox())
            {
                box.Text = caption ?? string.Empty;
                box.Tag = tag;
                box.TopMost = topMost;
                box.SetMessage(FormatMessage(text, otherParams));
                box.SetIcon(icon.GetValueOrDefault(MessageBoxIcon.None));
                box.SetButtons(buttons.GetValueOrDefault(MessageBoxButtons.OK), defaultButton.GetValueOrDefault(MessageBoxDefaultButton.Button1));
                if (!string.IsNullOrEmpty(otherButtons))
                {
                    // Added after the standard buttons; each closes the box with no DialogResult of its own.
                    foreach (var label in otherButtons.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var btn = new Button { Text = label, AutoSize = true, MinimumSize = new Size(75, 23) };
                        btn.Click += (sender, e) => box.Close();
                        box.pnlButtons.Controls.Add(btn);
                        // Index 0 is the rightmost place in a right-to-left panel. Each extra
                        // button therefore lands right of everything added so far. "A|B" after
                        // OK/Cancel reads OK Cancel A B.
                        box.pnlButtons.Controls.SetChildIndex(btn, 0);
                    }
                }
                if (helpRequested != null)
                {
                    box.HelpButton = true;
                    box.HelpRequested += helpRequested;
                }
                // This must run after the extra buttons are added, or clicks on them would go
                // unrecorded.
                Button clicked = null;
                foreach (Control c in box.pnlButtons.Controls)
                    c.Click += (sender, e) => clicked = (Button)sender;
                if (owner == null)
                    box.StartPosition = FormStartPosition.CenterScreen;

                var result = owner == null ? box.ShowDialog() : box.ShowDialog(owner);
                // Escape presses the Cancel button and so counts as a click. Only the close box
                // (or Alt+F4) leaves clicked null.
                sresult = clicked == null ? null : clicked.Text;
                if (clicked == null && closeButtonResult.HasValue)
                    return closeButtonResult.Value;
                // An extra button has DialogResult None; closing through it makes ShowDialog
                // answer Cancel. None is returned instead, so the caller can tell it from the real
                // Cancel and read sresult.
                return clicked == null || clicked.DialogResult != DialogResult.None ? result : DialogResult.None;
            }
        }

        /// <summary>
        /// The shown text: the localised text of a key (or the text itself), with {name} placeholders
        /// replaced from otherParams.
        /// </summary>
        public static string FormatMessage(string text, string otherParams)
        {
            // Null or empty text gives an empty message without a Localizer lookup.
            var message = string.IsNullOrEmpty(text) ? string.Empty : Localizer.GetLocalizedText(text, text);
            if (string.IsNullOrEmpty(otherParams))
                return message;
            foreach (var pair in otherParams.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Split in two at most, so values may hold "=". "a=b=c" sets {a} to "b=c", and a
                // pair with no "=" blanks its placeholder.
                var kv = pair.Split(new[] { '=' }, 2);
                // "+" becomes a space before unescaping, so only "%2B" gives a real plus.
                // "n=J+Doe%2B" fills {n} with "J Doe+". Keys are not unescaped.
                var value = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : string.Empty;
                // Pairs are applied in order, so a value that contains "{later}" is itself filled
                // by a later pair.
                message = message.Replace("{" + kv[0] + "}", value);
            }
            return message;
        }

        private void SetMessage(string message)
        {
            var text = new StringBuilder();
            var links = new List<LinkLabel.Link>();
            int pos = 0;
            foreach (Match m in LinkRegex.Matches(message))
            {
                text.Append(message, pos, m.Index - pos);
                var label = m.Groups["label"].Value;
                links.Add(new LinkLabel.Link(text.Length, label.Length, m.Groups["url"].Value));
                text.Append(label);
                pos = m.Index + m.Length;
            }
            text.Append(message, pos, message.Length - pos);
            lblMessage.Text = text.ToString();
            lblMessage.Links.Clear();
            // With no links the link area is set empty, so none of the plain text shows as a link.
            if (links.Count == 0)
                lblMessage.LinkArea = new LinkArea(0, 0);
            foreach (var link in links)
                lblMessage.Links.Add(link);
        }

        private void SetIcon(MessageBoxIcon icon)
        {
            Icon sysIcon = null;
            // Error and Stop share Hand's value, Warning shares Exclamation's and Information
            // shares Asterisk's, so these cases cover them. Any other value hides the icon.
            switch (icon)
            {
                case MessageBoxIcon.Hand: sysIcon = SystemIcons.Hand; break;
                case MessageBoxIcon.Question: sysIcon = SystemIcons.Question; break;
                case MessageBoxIcon.Exclamation: sysIcon = SystemIcons.Exclamation; break;
                case MessageBoxIcon.Asterisk: sysIcon = SystemIcons.Asterisk; break;
            }
            picIcon.Visible = sysIcon != null;
            if (sysIcon != null)
                picIcon.Image = sysIcon.ToBitmap();
        }

        private void SetButtons(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: results = new[] { DialogResult.OK }; break;
            }

            var created = new Button[results.Length];
            // The panel fills right to left, so the buttons are added last first to read left to right.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                var btn = new Button { Name = results[i].ToString(), DialogResult = results[i], Text = ButtonText(results[i]), AutoSize = true, MinimumSize = new Size(75, 23) };
                created[i] = btn;
                pnlButtons.Controls.Add(btn);
            }

            // A default beyond the buttons present, such as Button3 with OKCancel, falls back to
            // the first button.
            int defIndex = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            if (defIndex >= created.Length) defIndex = 0;
            AcceptButton = created[defIndex];
            // Enter presses the default button, and it also gets the focus when the box opens.
            ActiveControl = created[defIndex];

            // Escape and the close box answer Cancel, No when there is no Cancel, or the only button.
            int cancelIndex = Array.IndexOf(results, DialogResult.Cancel);
            // YesNo has no Cancel, so Escape and the close box answer No.
            if (cancelIndex < 0 && buttons == MessageBoxButtons.YesNo) cancelIndex = 1;
            if (cancelIndex < 0 && results.Length == 1) cancelIndex = 0;
            // Only AbortRetryIgnore reaches the else branch. Its close box is removed, so one of
            // the three must be chosen.
            if (cancelIndex >= 0)
                CancelButton = created[cancelIndex];
            else
                ControlBox = false;
        }

        private static string ButtonText(DialogResult result)
        {
            switch (result)
            {
                // "&" marks the Alt access key. OK and Cancel have none; Enter and Escape reach
                // them.
                case DialogResult.OK: return "OK";
                case DialogResult.Cancel: return "Cancel";
                case DialogResult.Abort: return "&Abort";
                case DialogResult.Retry: return "&Retry";
                case DialogResult.Ignore: return "&Ignore";
                case DialogResult.Yes: return "&Yes";
                case DialogResult.No: return "&No";
            }
            return result.ToString();
        }

        private void lblMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var url = e.Link.LinkData as string;
            if (string.IsNullOrEmpty(url))
                return;
            // A link that cannot be opened is only traced, so the box stays open. It is marked
            // visited only when opening worked.
            try
            {
                Process.Start(url);
                e.Link.Visited = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("frmMessageBox: cannot open " + url + ": " + ex.Message);
            }
        }
    }
}
