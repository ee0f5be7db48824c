/*
 * Links a text control's size and colour to two properties. TextSize starts at 0 and is copied to
 * the control as it is, while each new ForegroundColor string is converted with
 * SPUIHelper.GetBrush. Both properties are created in the constructor and exposed read-only.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Objects.Mediators
{
    using Common.Interfaces;
    using UI.Interfaces;

    public class SPUITextMediator : SPUIMediator<ISPUITextControl>
    {
        private readonly SP_ObjectProperty<double> _textSize;
        private readonly SP_ObjectProperty<string> _foreground;

        public SPUITextMediator(SPUIObject parent) : base(parent)
        {
            // Typed as double, so no conversion is needed before the value reaches
            // Control.TextSize.
            _textSize = RegisterProperty("TextSize", 0d);
            _textSize.ValueChanged += (sender, args) =>
            {
                Control.TextSize = args.NewValue;
            };
            _foreground = RegisterProperty<string>("ForegroundColor", null);
            _foreground.ValueChanged += (sender, args) =>
            {
                Control.ForegroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
        }

        public SP_ObjectProperty<string> ForegroundColor
        {
            get
            {
                return _foreground;
            }
        }

        public SP_ObjectProperty<double> TextSize
        {
            get
            {
                return _textSize;
            }
        }
    }
}
