/*
 * Converts between text, typed values and doubles for a type T, and range-checks values against
 * optional bounds. Empty or whitespace input maps to the default of T, which is 0 for numbers and
 * null for string; a subclass can change this by overriding GetDefaultValue.
 */
using System;
using System.Collections.Generic;
using DalbeDex.Core.Modules._Experemental.UI;

namespace DalbeDex.UI.Controls.Validators
{
	public class ValueValidator<T> : IValueValidator
	{
		private T _defaultValue;
		public ValueValidator()
		{
			// A virtual call from the constructor, so an override runs before the subclass
			// constructor body.
			_defaultValue = GetDefaultValue();
		}

		protected virtual T GetDefaultValue()
		{
			return default(T);
		}

		public object StringToValue(string str)
		{
			str = (str ?? string.Empty).Trim();
			if (str == string.Empty)
				return _defaultValue;

			// Text for non-string targets is normalized before parsing; Convert.ChangeType throws
			// on text it cannot parse.
			if (typeof(T) != typeof(string))
				str = SPUIHelper.PrepareDoubleString(str);

			return (T)Convert.ChangeType(str, typeof(T));
		}

		public string ValueToString(object value)
		{
			if (value == null)
				return string.Empty;
			return string.Format(Format == null ? "{0}" : "{0:" + Format + "}", value);
		}

		public double ValueToDouble(object value)
		{
			return (double)Convert.ChangeType(value, typeof(double));
		}

		public object DoubleToValue(double dbl)
		{
			return Convert.ChangeType(dbl, typeof(T));
		}

		public bool Compare(object obj1, object obj2)
		{
			return object.Equals(obj1, obj2);
		}

		public string Format { get; set; }

		public object MinValue { get; set; }
		public object MaxValue { get; set; }
		
		object IValueValidator.DefaultValue
		{
			get { return _defaultValue; }
		}

		void IValueValidator.Validate(object obj)
		{
			if (obj == null)
				return;

			// The bounds are converted to T as well, so a bound given as another numeric type
			// compares correctly against the value. Out-of-range input throws
			// ValueValidatorException.
			var value = (T)Convert.ChangeType(obj, typeof(T));
			if (MinValue != null)
			{
				var min = (T)Convert.ChangeType(MinValue, typeof(T));
				if (Comparer<T>.Default.Compare(value, min) < 0)
					throw new ValueValidatorException("Value must be more then " + ValueToString(min));
			}
			if (MaxValue != null)
			{
				var max = (T)Convert.ChangeType(MaxValue, typeof(T));
				if (Comparer<T>.Default.Compare(value, max) > 0)
					throw new ValueValidatorException("Value must be less then " + ValueToString(max));
			}
		}
	}
}
