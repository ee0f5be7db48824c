/*
 * Exposes a digit-panel control to scripts: its size, integer and fractional digit counts,
 * per-digit margin and colours, and the shown number. Each property's ValueChanged handler pushes
 * its value into Control.Content, converting the margin and colour strings through SPUIHelper on
 * the way. The digit counts take their defaults from the control's current content, so Control
 * must already exist when the constructor runs. The default style is read through a
 * null-conditional, so a factory without a UI module yields a null style there instead of an
 * exception.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Counters;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_DIGIT_PANEL : SPUIObject<SPDigitPanelControl>
    {
        #region PROPERTIES
        private readonly SP_ObjectProperty<double> _size;
        private readonly SP_ObjectProperty<int> _integerCount;
        private readonly SP_ObjectProperty<int> _fractionalCount;
        private readonly SP_ObjectProperty<string> _digitMargin;
        private readonly SP_ObjectProperty<string> _digitBackgroundColor;
        private readonly SP_ObjectProperty<string> _digitForegroundColor;
        private readonly SP_ObjectProperty<double?> _value;
        #endregion

        public SP_UI_DIGIT_PANEL(SP_Factory factory, SPDigitPanelControl control)
            : base(factory, factory.SPUIModule?.DefaultDigitPanelStyle, control)
        {
            // Defaults to 10, regardless of the size the control already has.
            _size = RegisterProperty<double>(nameof(Size), 10);
            _size.ValueChanged += (sender, args) => Control.Content.Size = args.NewValue;

            // The default is copied from the control itself, so the property starts out matching
            // the count the control already shows; the fractional count below works the same way.
            _integerCount = RegisterProperty<int>(nameof(IntegerCount), Control.Content.IntegerCount);
            _integerCount.ValueChanged += (sender, args) => Control.Content.IntegerCount = args.NewValue;

            _fractionalCount = RegisterProperty<int>(nameof(FractionalCount), Control.Content.FractionalCount);
            _fractionalCount.ValueChanged += (sender, args) => Control.Content.FractionalCount = args.NewValue;

            _digitMargin = RegisterProperty<string>(nameof(DigitMargin), null);
            // The margin string is parsed by GetThickness with a space as the separator before it
            // is assigned to the control.
            _digitMargin.ValueChanged += (sender, args) => Control.Content.DigitMargin = SPUIHelper.GetThickness(args.NewValue, ' ');

            _digitBackgroundColor = RegisterProperty<string>(nameof(DigitBackgroundColor), null);
            // Colour strings become brushes through GetBrush; the background and the foreground
            // use the same conversion.
            _digitBackgroundColor.ValueChanged += (sender, args) => Control.Content.BackgroundColor = SPUIHelper.GetBrush(args.NewValue);

            _digitForegroundColor = RegisterProperty<string>(nameof(DigitForegroundColor), null);
            _digitForegroundColor.ValueChanged += (sender, args) => Control.Content.ForegroundColor = SPUIHelper.GetBrush(args.NewValue);

            // The value is nullable, so the panel can hold no number at all; default(double?) is
            // null, which is also the starting value.
            _value = RegisterProperty<double?>(nameof(Value), default(double?));
            _value.ValueChanged += (sender, args) => Control.Content.Value = args.NewValue;

            // This runs after every handler is attached, so values set by the style flow through
            // to the control.
            SetStyle(DefaultStyle);
        }

        public SP_UI_DIGIT_PANEL(SP_Factory factory)
            : this(factory, null)
        {
        }

        #region PROPERTIES
        public SP_ObjectProperty<double> Size => _size;
        public SP_ObjectProperty<int> IntegerCount => _integerCount;
        public SP_ObjectProperty<int> FractionalCount => _fractionalCount;
        public SP_ObjectProperty<string> DigitMargin => _digitMargin;
        public SP_ObjectProperty<string> DigitBackgroundColor => _digitBackgroundColor;
        public SP_ObjectProperty<string> DigitForegroundColor => _digitForegroundColor;
        public SP_ObjectProperty<double?> Value => _value;
        #endregion
    }
}
