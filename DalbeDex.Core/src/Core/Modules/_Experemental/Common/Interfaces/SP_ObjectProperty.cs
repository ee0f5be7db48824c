using DalbeDex.Core.Modules._Experemental.Common.Args;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// A property of an object. Setting Value converts a script value to the property's type.
    /// </summary>
    public interface SP_ObjectProperty : SP_Property
    {
        SP_ObjectPropertyBinding Binding { get; }

        /// <summary>
        /// Raised after the value changed, whatever its type.
        /// </summary>
        event EventHandler Changed;
    }

    public interface SP_ObjectProperty<T> : SP_ObjectProperty
    {
        new T Value { get; set; }

        event EventHandler<SPValueEventArgs<T>> ValueChanging;
        event EventHandler<SPValueEventArgs<T>> ValueChanged;
    }

    /// <summary>
    /// Until a value is set on the property itself, it follows Parent (a style entry).
    /// </summary>
    public interface SP_ObjectPropertyBinding
    {
        SP_ObjectProperty Parent { get; set; }
    }
}
