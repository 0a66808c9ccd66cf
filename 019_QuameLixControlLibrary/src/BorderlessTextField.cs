using System.ComponentModel;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A single-line text box without a border, for fields drawn on a flat panel.
    /// </summary>
    public class BorderlessTextField : TextBox
    {
        public BorderlessTextField()
        {
            BorderStyle = BorderStyle.None;
        }

        [DefaultValue(BorderStyle.None)]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }
    }
}
