using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DailyMotion
{
    /// <summary>
    /// The game prompt shown before going live on a video-games video (when ASKFORGAMENAMEDM is
    /// set): the user searches the service's games by name (three letters at least) and picks one;
    /// on OK, GameId is the chosen game's id.
    /// </summary>
    internal class SetGame : Form
    {
        private readonly frmDailyMotion parentProps;
        private readonly TextBox txtGame;
        private readonly ListBox lstGames;
        private readonly Button btnSearch;
        private readonly Button btnOK;
        private readonly Button btnCancel;

        public SetGame(frmDailyMotion parent)
        {
            parentProps = parent;

            Text = frmDailyMotion.MenuName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 250);

            var lblGame = new Label { Name = "lblGame", Text = "Game:", AutoSize = true, Location = new Point(10, 14) };
            txtGame = new TextBox { Name = "txtGame", Location = new Point(60, 10), Size = new Size(200, 21) };
            btnSearch = new Button { Name = "btnSearch", Text = "Search", Location = new Point(270, 9), Size = new Size(80, 23) };
            lstGames = new ListBox { Name = "lstGames", Location = new Point(10, 40), Size = new Size(340, 160), DisplayMember = "Value", ValueMember = "Key" };
            btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(184, 212), Size = new Size(80, 26), DialogResult = DialogResult.OK, Enabled = false };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(270, 212), Size = new Size(80, 26), DialogResult = DialogResult.Cancel };

            btnSearch.Click += (s, e) => SearchGames();
            txtGame.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    SearchGames();
                    // Stops the Enter key press from going on to the text box.
                    e.SuppressKeyPress = true;
                }
            };
            lstGames.SelectedIndexChanged += (s, e) => btnOK.Enabled = lstGames.SelectedIndex >= 0;
            lstGames.DoubleClick += (s, e) =>
            {
                if (lstGames.SelectedIndex >= 0)
                {
                    // Setting DialogResult closes the modal form. GameId then reads the selection.
                    DialogResult = DialogResult.OK;
                }
            };

            Controls.AddRange(new Control[] { lblGame, txtGame, btnSearch, lstGames, btnOK, btnCancel });
            CancelButton = btnCancel;
        }

        /// <summary>
        /// The id of the chosen game; null when none is chosen.
        /// </summary>
        public string GameId
        {
            get
            {
                // The cast holds because DataSource is a list of KeyValuePair<string, string> (id
                // to name).
                return lstGames.SelectedIndex < 0 ? null : ((KeyValuePair<string, string>)lstGames.SelectedItem).Key;
            }
        }

        private void SearchGames()
        {
            // The search text is trimmed. A null result clears the list.
            IDictionary<string, string> games = parentProps.oauth.GetGames(txtGame.Text.Trim());

            lstGames.BeginUpdate();
            lstGames.DataSource = games == null ? null : games.ToList();
            // Reassigned after DataSource so names and keys still apply after the list was
            // cleared.
            lstGames.DisplayMember = "Value";
            lstGames.ValueMember = "Key";
            lstGames.EndUpdate();
            // The first result is preselected so OK works at once. An empty list leaves OK
            // disabled.
            lstGames.SelectedIndex = lstGames.Items.Count > 0 ? 0 : -1;
            btnOK.Enabled = lstGames.SelectedIndex >= 0;
        }
    }
}
