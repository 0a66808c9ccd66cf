using System.ComponentModel;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The flat variant of NumericUpDownEx used on the settings dialogs. Minimum2 is a floor for the
    /// user's input only: the arrows, the wheel and typed values don't go below it, while code may
    /// still set any value from Minimum up. AutoInput tells whether the value was last changed by
    /// stepping (arrows, wheel, up/down keys) rather than by typing.
    /// </summary>
    public class NumericUpDownEx2 : NumericUpDownEx
    {
        private decimal _minimum2;

        public NumericUpDownEx2()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }

        [DefaultValue(BorderStyle.FixedSingle)]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        [DefaultValue(typeof(decimal), "0")]
        [Category("Data")]
        public decimal Minimum2
        {
            get { return _minimum2; }
            set { _minimum2 = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoInput { get; private set; }

        public override void DownButton()
        {
            AutoInput = true;
            if (Value - Increment < _minimum2)
            {
                if (Value > _minimum2)
                    Value = Clamp(_minimum2);
                return;
            }
            base.DownButton();
        }

        public override void UpButton()
        {
            AutoInput = true;
            if (Value < _minimum2)
            {
                Value = Clamp(_minimum2);
                return;
            }
            base.UpButton();
        }

        protected override void ValidateEditText()
        {
            var typed = UserEdit;
            base.ValidateEditText();
            if (!typed)
                return;
            AutoInput = false;
            if (Value < _minimum2)
                Value = Clamp(_minimum2);
        }

        /// <summary>
        /// Sets the value from code, brought within Minimum and Maximum so it never throws.
        /// </summary>
        public void SetValueSafe(decimal value)
        {
            Value = Clamp(value);
        }

        private decimal Clamp(decimal value)
        {
            return value < Minimum ? Minimum : value > Maximum ? Maximum : value;
        }
    }
}
