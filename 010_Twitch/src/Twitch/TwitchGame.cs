/*
 * Defines the game data returned by the API and a dialog for choosing a game category from a combo
 * box filled by Twitch lookups. The constructor binds either the game for a known id or the
 * categories matching a name. After that, each user edit of three or more characters first looks
 * for a prefix match among the names already bound, and only otherwise calls GetCategories.
 * Results bind as id-to-name pairs, with names shown and ids as values. SelectInComboText raises
 * programmaticTextChange while it sets the text, so the TextChanged handler starts no new lookup,
 * and OK copies the chosen id and text into GameId and GameName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BriviRa.Quamelix.AddIn;
using BriviRa.Quamelix.AddinFramework;
using Newtonsoft.Json;

namespace Twitch
{
    //
    // API data of a game: its id, name and box art
    //
    public class Game 
    {
        public string id;
        public string name;
        public string box_art_url;
    }

    /// <summary>
    /// Wrapper for replies that list games under data.
    /// </summary>
    public class Games
    {
        public List<Game> data;
    }


    //
    // Form used for searching for game categories with a dropdown
    //
    public partial class SearchCategories : QuameLix.ControlLibrary.SkinForm
    {
        frmTwitchProps _parent = null;
        /// <summary>
        /// GameId and GameName are filled only when OK is clicked, so read them after the dialog
        /// closes with OK.
        /// </summary>
        internal string GameId;
        internal string GameName;
        OAuthTwitch oauth;

        public SearchCategories()
        {
            InitializeComponent();
        }

        public SearchCategories(frmTwitchProps parent, string gameId, string gameName)
            : this()
        {
            _parent = parent;
            // parent must be a ChannelProps whose OAuth is an OAuthTwitch; otherwise this cast
            // throws InvalidCastException.
            oauth = (OAuthTwitch)((ChannelProps)parent).OAuth;

            // An id takes priority over a name; with both empty the combo stays unbound until the
            // user types.
            if (!string.IsNullOrEmpty(gameId))
            {
                getGamesAndBindCategoryDropdown(gameId);      
            }
            else if (!string.IsNullOrEmpty(gameName))
            {
                searchAndBindCategoryDropdown(gameName);
            }
        }

        //flag so we know if the code, not the user, populates the combo box text.
        private bool programmaticTextChange = false;

        private void cboGame_TextChanged(object sender, EventArgs e)
        {
            if (programmaticTextChange)
            {
                return; //the following code is only needed if a human is typing
            }

            // Leading spaces are dropped, so " min" searches as "min"; trailing spaces are kept.
            string search = cboGame.Text.TrimStart();

            // Fewer than three characters starts no lookup: "mi" does nothing, while "min"
            // proceeds.
            if (search == null || search.Length < 3)
            {
                return;
            }

            BindingSource bs = null;
            IDictionary<string, string> games = null;
            if ((bs = cboGame.DataSource as BindingSource) != null)
            {
                games = bs.DataSource as IDictionary<string, string>;

                if (games != null)
                {
                    // Takes the first bound name that starts with the typed text, ignoring case.
                    // With no match, FirstOrDefault returns a default pair whose Value is null,
                    // and the next check relies on that.
                    KeyValuePair<string, string> match = games.FirstOrDefault(g => g.Value.StartsWith(search, StringComparison.InvariantCultureIgnoreCase));
                    if (match.Value != null)
                    {
                        //add suggestion without calling a GET
                        SelectInComboText(search, match.Value);
                        return;
                    }
                }
            }   
            
            //make a nontrivial guess
            searchAndBindCategoryDropdown(search, bs, games);
        }

        private void getGamesAndBindCategoryDropdown(string id, BindingSource bs = null, IDictionary<string, string> games = null)
        {
            using(var waitcursor = new WaitCursor()) {
                games = oauth.GetGamesByIds(new string[] { id });
                bindCategoryDropdown(bs, games);
                if (games != null && games.Count > 0)
                {
                    var name = games.First().Value;
                    // The name is passed as both search and suggestion, so the whole name shows
                    // with the caret at its end: for "Chess" this gives Select(5, 0).
                    SelectInComboText(name, name);
                }
            }
        }

        private void searchAndBindCategoryDropdown(string search, BindingSource bs = null, IDictionary<string, string> games = null)
        {
            using(var waitcursor = new WaitCursor()) {
                games = oauth.GetCategories(search);
                bindCategoryDropdown(bs, games);
                if (games != null && games.Count > 0)
                {
                    // Shows the first result with the untyped tail highlighted, so the next
                    // keystroke overwrites it.
                    SelectInComboText(search, games.First().Value);
                }
            }
        }

        private void bindCategoryDropdown(BindingSource bs, IDictionary<string, string> games)
        {
            // A null result binds an empty dictionary, which clears the previous entries.
            if (games == null)
            {
                games = new Dictionary<string, string>();
            }

            bs = new BindingSource();
            bs.DataSource = games;

            // Detaches the old source before the member names change, then binds the new one.
            cboGame.DataSource = null;
            cboGame.BeginUpdate();

            // Key is the game id and Value is its name, so SelectedValue yields the id.
            cboGame.DisplayMember = "Value";
            cboGame.ValueMember = "Key";
            cboGame.DataSource = bs;

            cboGame.EndUpdate();
            
        }

        private void SelectInComboText(string search, string suggestion)
        {
            // The flag makes cboGame_TextChanged return at once, so setting Text here does not
            // start another lookup.
            programmaticTextChange = true;
            cboGame.Text = suggestion;
            programmaticTextChange = false;

            //if the suggestion contains the search, highlight only the letters the user did not type
            if (cboGame.Text.StartsWith(search, StringComparison.InvariantCultureIgnoreCase))
            {
                // Highlights the part after the typed prefix: search "min" with suggestion
                // "Minecraft" gives Select(3, 6), which marks "ecraft".
                cboGame.Select(
                    search.Length,
                    Math.Max(0,cboGame.Text.Length - search.Length)
                );
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // SelectedValue is the bound id, or null when no list item is selected; in that case
            // GameName still holds the typed text.
            GameId = cboGame.SelectedValue as string;
            GameName = cboGame.Text;
        }
    }
}
