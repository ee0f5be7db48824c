/*
 * Typed base that routes the untyped conversion calls to FromLuaNotNull and ToLuaNotNull, and
 * returns the default of the target type when the input is null or of the wrong type.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common {
    public abstract class SPConverter<TSP, TLua> : SPConverter {
        protected abstract TSP FromLuaNotNull(TLua value);
        protected abstract TLua ToLuaNotNull(TSP value);

        /// <summary>
        /// Treats double.MinValue as a null marker as well as a real null, so a number equal to it
        /// converts to default(TSP).
        /// </summary>
        protected static bool IsNull(object value) {
            if(value == null) return true;
            if(value is double doubleValue && doubleValue == double.MinValue) return true;

            return false;
        }

        public override object FromLua(object value) => !IsNull(value) && value is TLua ? FromLuaNotNull((TLua)value) : default(TSP);

        public override object ToLua(object value) => value is TSP ? ToLuaNotNull((TSP)value) : default(TLua);

        public override object FromPropertyList(SP_PropertyList value) => IsNull(value) ? default(TSP) : FromPropertyListNotNull(value);

        protected virtual TSP FromPropertyListNotNull(SP_PropertyList value) {
            throw new NotSupportedException();
        }

        public override Type BaseType => typeof(TSP);
    }
}
