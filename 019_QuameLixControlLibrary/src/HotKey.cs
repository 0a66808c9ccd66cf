using System.Collections.Generic;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A key with its modifiers, as the host assigns it to an action (e.g. an output's hotkey).
    /// </summary>
    public class HotKey
    {
        public HotKey()
        {
        }

        public HotKey(Keys keyCode, Keys modifiers)
        {
            KeyCode = keyCode;
            Modifiers = modifiers;
        }

        public Keys KeyCode { get; set; }

        /// <summary>Keys.Control, Keys.Shift and Keys.Alt, combined.</summary>
        public Keys Modifiers { get; set; }

        /// <summary>
        /// The key as a user reads it, modifiers first: e.g. "Ctrl+Shift+F5"; empty when no key is set.
        /// </summary>
        public string ToDisplayString()
        {
            if (KeyCode == Keys.None)
                return string.Empty;
            var parts = new List<string>();
            if ((Modifiers & Keys.Control) == Keys.Control) parts.Add("Ctrl");
            if ((Modifiers & Keys.Shift) == Keys.Shift) parts.Add("Shift");
            if ((Modifiers & Keys.Alt) == Keys.Alt) parts.Add("Alt");
            parts.Add(KeyCode.ToString());
            return string.Join("+", parts.ToArray());
        }
    }
}
