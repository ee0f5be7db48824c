/*
 * Converts values of one type to and from strings and doubles, and compares and validates them.
 * The converter fills Format, the bounds, Step and ShowSteps from script tables.
 */
namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    public interface SP_ValueValidator
    {
        object StringToValue(string str);
        string ValueToString(object value);
        double ValueToDouble(object value);
        object DoubleToValue(double dbl);
        bool Compare(object obj1, object obj2);
        void Validate(object obj);

        string Format { get; set; }
        object DefaultValue { get; }
        object MinValue { get; set; }
        object MaxValue { get; set; }
        object Step { get; set; }
        bool? ShowSteps { get; set; }
    }
}
