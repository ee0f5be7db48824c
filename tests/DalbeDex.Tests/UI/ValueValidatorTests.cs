using DalbeDex.UI.Controls.Validators;
using Xunit;

namespace DalbeDex.Tests.UI
{
    /// <summary>
    /// The rule behind the values of the canvas' text boxes and property editors: text typed with
    /// either decimal separator is read, a value outside the script's min and max is refused, and
    /// the value is shown in the script's format. Lua integers arrive as long.
    /// </summary>
    public class ValueValidatorTests
    {
        [Fact]
        public void ReadsChecksAndFormatsValues()
        {
            IValueValidator validator = new ValueValidator<int> { MinValue = 0L, MaxValue = 100L, Format = "D3" };
            IValueValidator doubles = new ValueValidator<double>();

            Assert.Equal(1.5, doubles.StringToValue("1,5"));
            Assert.Equal(1.5, doubles.StringToValue("1.5"));
            Assert.Equal(0, validator.StringToValue("  "));
            Assert.Equal("007", validator.ValueToString(validator.StringToValue("7")));
            validator.Validate(100L);
            Assert.Throws<ValueValidatorException>(() => validator.Validate(101L));
            Assert.Throws<ValueValidatorException>(() => validator.Validate(-1));
        }
    }
}
