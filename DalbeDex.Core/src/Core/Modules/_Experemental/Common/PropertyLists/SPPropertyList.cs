/*
 * A named list of properties for building script objects. Properties are kept in insertion order,
 * looked up by exact name or by position, and enumerated in that order. CreateProperty is the only
 * way to add a property, and it never creates a second property with the same name.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace DalbeDex.Core.Modules._Experemental.Common.PropertyLists
{
    public class SPPropertyList : SP_PropertyList
    {
        private readonly List<SP_Property> _properties;
        public SPPropertyList()
        {
            _properties = new List<SP_Property>();
        }


        /// <summary>
        /// Works as get-or-add: with properties "a" and "b" present, CreateProperty("b") returns
        /// the existing "b" and Count stays 2, while CreateProperty("c") appends a new SPProperty
        /// and returns it. The lookup scans the list in order, so the cost grows with the number of
        /// properties.
        /// </summary>
        public SP_Property CreateProperty(string name)
        {
            var property = _properties.FirstOrDefault(item => item.Name == name);
            if (property == null)
            {
                _properties.Add(property = new SPProperty(name));
            }
            return property;
        }


        /// <summary>
        /// Returns null for an absent name instead of throwing. The helper getters rely on this to
        /// turn missing properties into null.
        /// </summary>
        public SP_Property this[string name]
        {
            get
            {
                return _properties.FirstOrDefault(item => item.Name == name);
            }
        }
        /// <summary>
        /// Positions follow insertion order; an index outside 0..Count-1 makes the List indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public SP_Property this[int index]
        {
            get
            {
                return _properties[index];
            }
        }
        public int Count
        {
            get
            {
                return _properties.Count;
            }
        }

        IEnumerator<SP_Property> IEnumerable<SP_Property>.GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _properties.GetEnumerator();
        }
    }
}
