using System.Windows.Forms;

namespace Twitch
{
    /// <summary>
    /// What OAuthTwitch needs from the dialog that owns it (the settings form or the setup wizard):
    /// a message box on the dialog's UI thread, and the dialog's caption as the default title.
    /// </summary>
    public interface ITwitchChannelProps
    {
        string Caption { get; }

        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb, IWin32Window owner = null);
    }
}
