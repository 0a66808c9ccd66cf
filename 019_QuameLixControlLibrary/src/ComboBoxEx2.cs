using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A ComboBox that raises BeforeDropdown before its list opens; a handler that sets Cancel keeps it
    /// closed. IsDroppedDown tells (and sets) whether the list is open.
    /// </summary>
    public class ComboBoxEx2 : ComboBox
    {
        public delegate void BeforeDropdownEventHandler(object sender, CancelEventArgs e);

        [Category("Behavior")]
        public event BeforeDropdownEventHandler BeforeDropdown;

        private bool _isDroppedDown;

        [DefaultValue(false)]
        public bool IsDroppedDown
        {
            get { return _isDroppedDown; }
            set
            {
                if (value == _isDroppedDown)
                    return;
                if (value)
                {
                    ShowDropDown();
                }
                else
                {
                    _isDroppedDown = false;
                    if (IsHandleCreated && DroppedDown)
                        DroppedDown = false;
                }
            }
        }

        /// <summary>
        /// Opens the list unless a BeforeDropdown handler cancels.
        /// </summary>
        public void ShowDropDown()
        {
            if (!RaiseBeforeDropdown())
                return;
            _isDroppedDown = true;
            if (IsHandleCreated && !DroppedDown)
                DroppedDown = true;
        }

        private bool RaiseBeforeDropdown()
        {
            var handler = BeforeDropdown;
            if (handler == null)
                return true;
            var e = new CancelEventArgs();
            handler(this, e);
            return !e.Cancel;
        }

        protected override void OnDropDown(EventArgs e)
        {
            // Opened by the user (arrow, Alt+Down, F4): ask first; a cancel closes it again.
            if (!_isDroppedDown && !RaiseBeforeDropdown())
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action(() => { if (!IsDisposed) DroppedDown = false; }));
                return;
            }
            _isDroppedDown = true;
            base.OnDropDown(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            _isDroppedDown = false;
            base.OnDropDownClosed(e);
        }
    }
}
