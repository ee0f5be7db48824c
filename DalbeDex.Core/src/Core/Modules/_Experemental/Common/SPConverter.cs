/*
 * Declares the conversion contract for values passed to and from Lua and built from a property
 * list, along with the target type; the factory reference can be set only within this assembly.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common {
    public abstract class SPConverter : SP_Converter {
        private SPFactory _factory;

        public abstract object FromLua(object value);
        public abstract object ToLua(object value);
        public abstract object FromPropertyList(SP_PropertyList value);

        public abstract Type BaseType { get; }

        public SPFactory Factory {
            get { return _factory; }
            internal set { _factory = value; }
        }
    }
}
