using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A NumericUpDown whose shown text can be replaced before it is drawn: BeforeUpdateEditText
    /// receives the value and the text the control would show, and may set NewText (for example to
    /// "Not set" below a threshold). The value itself is not changed.
    /// </summary>
    public class NumericUpDownEx : NumericUpDown
    {
        public delegate void BeforeUpdateEditTextHandler(object sender, BeforeUpdateEditTextEventArgs e);

        public class BeforeUpdateEditTextEventArgs : EventArgs
        {
            public BeforeUpdateEditTextEventArgs(decimal value, string text)
            {
                Value = value;
                Text = text;
                NewText = text;
            }

            /// <summary>The control's current value.</summary>
            public decimal Value { get; private set; }

            /// <summary>The text the control would show for Value.</summary>
            public string Text { get; private set; }

            /// <summary>The text to show instead; starts as Text.</summary>
            public string NewText { get; set; }
        }

        [Category("Action")]
        public event BeforeUpdateEditTextHandler BeforeUpdateEditText;

        protected override void UpdateEditText()
        {
            base.UpdateEditText();
            var handler = BeforeUpdateEditText;
            if (handler == null)
                return;
            var e = new BeforeUpdateEditTextEventArgs(Value, Text);
            handler(this, e);
            if (e.NewText != e.Text)
            {
                // Setting Text of an up-down control would parse it back into Value on validation;
                // ChangingText tells the base class this change comes from the control itself.
                ChangingText = true;
                Text = e.NewText;
            }
        }
    }
}
