/*
 * Connects three string properties, BorderColor, BorderWidth and BorderCorners, to a bordered
 * control. On each change, SPUIHelper converts the new string into a brush, a thickness or a
 * corner radius, and the result is written to Control. The property objects are registered once in
 * the constructor and exposed read-only, so callers change values through them rather than
 * replacing them.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Objects.Mediators
{
    using Common.Interfaces;
    using UI.Interfaces;

    public class SPUIBorderMediator : SPUIMediator<ISPUIBorderControl>
    {
        private readonly SP_ObjectProperty<string> _borderColor;
        private readonly SP_ObjectProperty<string> _borderWidth;
        private readonly SP_ObjectProperty<string> _borderCorners;

        public SPUIBorderMediator(SPUIObject parent) : base(parent)
        {
            _borderColor = RegisterProperty<string>("BorderColor", null);
            _borderColor.ValueChanged += (sender, args) =>
            {
                Control.BorderColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _borderWidth = RegisterProperty<string>("BorderWidth", null);
            _borderWidth.ValueChanged += (sender, args) =>
            {
                Control.BorderWidth = SPUIHelper.GetThickness(args.NewValue);
            };
            _borderCorners = RegisterProperty<string>("BorderCorners", null);
            _borderCorners.ValueChanged += (sender, args) =>
            {
                Control.BorderCorners = SPUIHelper.GetCornerRadius(args.NewValue);
            };
        }

        public SP_ObjectProperty<string> BorderColor
        {
            get
            {
                return _borderColor;
            }
        }

        public SP_ObjectProperty<string> BorderWidth
        {
            get
            {
                return _borderWidth;
            }
        }

        public SP_ObjectProperty<string> BorderCorners
        {
            get
            {
                return _borderCorners;
            }
        }
    }
}
