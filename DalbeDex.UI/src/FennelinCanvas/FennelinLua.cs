/*
 * Gathers in alphabetical order the string keys that C# code looks up in script settings tables.
 * Each value is the constant's name with its first letter lowercased, so scripts write camelCase
 * keys; keep that pattern and the order when adding one.
 */
namespace DalbeDex.UI.FennelinCanvas
{
    /// <summary>
    /// Keys of the settings tables that device scripts pass to the UI module.
    /// </summary>
    public static class FennelinLua
    {
        /// <summary>
        /// Lua table keys are case-sensitive, so a script key must match these strings exactly; for
        /// example "AcceptChanges" would not be found.
        /// </summary>
        public const string AcceptChanges = "acceptChanges";
        public const string ActionColor = "actionColor";
        public const string AxlesColor = "axlesColor";
        public const string AxlesStep = "axlesStep";
        public const string BackgroundColor = "backgroundColor";
        public const string Border = "border";
        public const string CancelEvent = "cancelEvent";
        public const string Click = "click";
        public const string Color = "color";
        public const string CompressPoints = "compressPoints";
        public const string CornerRadius = "cornerRadius";
        public const string DigitBackgroundColor = "digitBackgroundColor";
        public const string DigitForegroundColor = "digitForegroundColor";
        public const string FontSize = "fontSize";
        public const string ForegroundColor = "foregroundColor";
        public const string FractionalCount = "fractionalCount";
        public const string Image = "image";
        public const string IntegerCount = "integerCount";
        /// <summary>
        /// PropertyControlBase.Init reads "label", "shortLabel", "tooltip" and the shortLabel
        /// colour keys as literal strings, so changing this constant does not change what it reads.
        /// </summary>
        public const string Label = "label";
        public const string LabelColor = "labelColor";
        public const string Name = "name";
        public const string OnTagAdd = "onTagAdd";
        public const string OnTagRemove = "onTagRemove";
        public const string OnTagUpdate = "onTagUpdate";
        public const string Padding = "padding";
        public const string PointCount = "pointCount";
        public const string ShowRenderStat = "showRenderStat";
        public const string Size = "size";
        public const string Stretch = "stretch";
        public const string Text = "text";
        public const string Thickness = "thickness";
        public const string TooltipInitialDelay = "tooltipInitialDelay";
        public const string TooltipShowDuration = "tooltipShowDuration";
        public const string Uri = "uri";
        public const string Value = "value";
        public const string ValueChanged = "valueChanged";
        public const string ValueColor = "valueColor";
        public const string ValueFormat = "valueFormat";
        public const string Width = "width";
        public const string X = "x";
        public const string XFormat = "xFormat";
        public const string YFormat = "yFormat";
        public const string YMax = "yMax";
        public const string YMin = "yMin";
    }
}
