using DalbeDex.Core.Events;

namespace DalbeDex.Core.Modules._Experemental.Common.Args
{
    /// <summary>
    /// The value of a property before and after a change; the SP name of ChangedEventArgs.
    /// </summary>
    public class SPValueEventArgs<T> : ChangedEventArgs<T>
    {
        public SPValueEventArgs(T oldValue, T newValue)
            : base(oldValue, newValue)
        {
        }
    }
}
