/*
 * A named, untyped property that keeps its value exactly as set, with no conversion and no change
 * events.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Common.PropertyLists
{
    public class SPProperty : SP_Property
    {
        public SPProperty(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public object Value { get; set; }
    }
}
