using System.Collections.Generic;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// Named values in order. An unknown name gives null.
    /// </summary>
    public interface SP_PropertyList : IEnumerable<SP_Property>
    {
        SP_Property this[string name] { get; }
        SP_Property this[int index] { get; }
        int Count { get; }
    }
}
