/*
 * An exception type that only passes its message to the base Exception.
 */
using System;

namespace DalbeDex.UI.Controls.Validators
{
    public class ValueValidatorException : Exception
    {
        public ValueValidatorException(string message) : base(message)
        {
        }
    }
}
