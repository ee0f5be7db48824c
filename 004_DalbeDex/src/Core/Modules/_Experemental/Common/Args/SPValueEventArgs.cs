using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Args
{
    /// <summary>
    /// The value of a property before and after a change.
    /// </summary>
    public class SPValueEventArgs<T> : EventArgs
    {
        public SPValueEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }
}
