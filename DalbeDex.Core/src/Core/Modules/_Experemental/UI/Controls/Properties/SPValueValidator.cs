/*
 * Converts values of type T to and from text and double, and checks them against optional bounds
 * for SP_ValueValidator. Text parsing and bound checks both go through Convert.ChangeType, so
 * inputs of any convertible type are first converted to T. ValueToString applies Format and is
 * also used to build the bound messages in Validate. An empty input string maps to the default
 * value, which is fixed once at construction.
 */
using System;
using System.Collections.Generic;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Properties
{
    public class SPValueValidator<T> : SP_ValueValidator
    {
        private T _defaultValue;

        public SPValueValidator()
        {
            // GetDefaultValue is virtual and is called from this constructor, so an override runs
            // before a subclass's constructor body and must not depend on fields that the body
            // sets.
            _defaultValue = GetDefaultValue();
        }

        protected virtual T GetDefaultValue()
        {
            return default(T);
        }

        #region Converters

        public object StringToValue(string str)
        {
            // A null, empty or whitespace-only string gives the default value rather than a
            // conversion error.
            str = (str ?? string.Empty).Trim();
            if(str == string.Empty)
            {
                return _defaultValue;
            }
            if(typeof(T) != typeof(string))
            {
                // Only non-string targets pass through PrepareDoubleString. Convert.ChangeType
                // then parses with the current culture and throws if the text does not fit T; for
                // example " 12 " with T int trims to "12" and returns 12.
                str = SPUIHelper.PrepareDoubleString(str);
            }
            return (T)Convert.ChangeType(str, typeof(T));
        }

        public string ValueToString(object value)
        {
            if(value == null)
            {
                return string.Empty;
            }
            value = (T)Convert.ChangeType(value, typeof(T));
            // A hex format works only on integers, so a Double is first converted to Int32, which
            // rounds; with Format "X2", 255.0 becomes 255 and prints as "FF".
            if(!String.IsNullOrEmpty(Format) && Format.StartsWith("X") && typeof(Double) == value.GetType())
            {
                value = (Int32)Convert.ChangeType(value, typeof(Int32));
            }
            return String.Format(Format == null ? "{0}" : "{0:" + Format + "}", value);
        }

        public double ValueToDouble(object value)
        {
            return (double)Convert.ChangeType(value, typeof(double));
        }

        public object DoubleToValue(double dbl)
        {
            // Converting to an integer type rounds to the nearest value, so 2.5 becomes 2 and 3.5
            // becomes 4.
            return Convert.ChangeType(dbl, typeof(T));
        }
        #endregion Converters

        public bool Compare(object obj1, object obj2)
        {
            if(obj1 == null && obj2 == null)
            {
                return true;
            }
            // Equals on boxed values also compares types, so an int 1 and a double 1.0 are not
            // equal.
            return obj1 != null && obj2 != null && obj1.Equals(obj2);
        }

        public string Format { get; set; }
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
        public object Step { get; set; }
        public Boolean? ShowSteps { get; set; }
        object SP_ValueValidator.DefaultValue { get { return _defaultValue; } }

        void SP_ValueValidator.Validate(Object obj)
        {
            if(obj == null)
            {
                return;
            }
            // A null value passes. Otherwise the value and both bounds are converted to T before
            // Comparer<T>.Default compares them.
            var value = (T)Convert.ChangeType(obj, typeof(T));
            if(MinValue != null)
            {
                var min = (T)Convert.ChangeType(MinValue, typeof(T));
                // Both bounds are inclusive: a value equal to MinValue or MaxValue passes, and
                // with MinValue 0 a value of -1 throws.
                if(Comparer<T>.Default.Compare(value, min) < 0)
                {
                    throw new SPValueValidatorException(String.Format("Value must be more then {0}", ValueToString(min)));
                }
            }
            if(MaxValue != null)
            {
                var max = (T)Convert.ChangeType(MaxValue, typeof(T));
                if(Comparer<T>.Default.Compare(value, max) > 0)
                {
                    throw new SPValueValidatorException(String.Format("Value must be less then {0}", ValueToString(max)));
                }
            }
        }
    }

    #region Exceptions
    
    /// <summary>
    /// The exception Validate throws when a value falls outside MinValue or MaxValue. Its message
    /// shows the broken bound formatted by ValueToString.
    /// </summary>
    public class SPValueValidatorException : Exception
    {
        public SPValueValidatorException(string message) : base(message)
        {
        }
    }

    #endregion Exceptions
}
