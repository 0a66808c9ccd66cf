using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// Base of the library's dark dialogs; the dialogs set their own colours in their designers.
    /// </summary>
    public class SkinForm : Form
    {
    }
}
