/*
 * Pairs a text label with an arbitrary object value.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Properties
{
    public class SPValuePreset
    {
        public string Label { get; set; }
        public object Value { get; set; }
    }
}
