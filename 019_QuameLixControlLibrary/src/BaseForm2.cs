using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// Shows a settings form as a modal dialog of the main window: centred on its owner and kept
    /// out of the task bar.
    /// </summary>
    public class BaseForm2
    {
        private readonly Form _form;

        public BaseForm2(Form form)
        {
            _form = form;
        }

        public Form Form
        {
            get { return _form; }
        }

        public DialogResult ShowDialogCustom(Form owner)
        {
            if (_form == null || _form.IsDisposed)
                return DialogResult.None;
            _form.ShowInTaskbar = owner == null;
            _form.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            if (owner != null && owner.TopMost)
                _form.TopMost = true;
            return owner != null ? _form.ShowDialog(owner) : _form.ShowDialog();
        }
    }
}
