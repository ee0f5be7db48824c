using System;
using System.Collections.Generic;
using System.Linq;
using NLua;
using NLua.Exceptions;

namespace DalbeDex.Core.Utils {
    public static class LuaHelper {
        public static int? GetInt32(object value) {
            // Script integers arrive as long, other numbers as double; the cast truncates toward
            // zero, so 3.9 gives 3 and -3.9 gives -3.
            if (value is double) return (int)(double)value;
            if (value is long) return (int)(long)value;
            if (value is int) return (int)value;

            return null;
        }

        public static byte? GetByte(object value) {
            if (value is double) return (byte)(double)value;
            if (value is long) return (byte)(long)value;
            // Values above 255 wrap in an unchecked context, so 300 gives 44.
            if (value is int) return (byte)(int)value;
            if (value is byte) return (byte)value;

            return null;
        }

        public static int? GetInt32(this LuaTable table, string name) {
            return GetInt32(table[name]);
        }

        public static byte? GetByte(this LuaTable table, object key) {
            return GetByte(table[key]);
        }

        public static double? GetDouble(this LuaTable table, string name) {
            var value = table[name];
            // An int is widened so either numeric form is accepted.
            if (value is int) return (int)value;
            if (value is long) return (long)value;
            if (value is double) return (double)value;

            return null;
        }

        public static bool? GetBool(this LuaTable table, string name) {
            var value = table[name];
            if (value is bool) return (bool)value;

            return null;
        }

        /// <summary>
        /// Returns null when the field is absent or not a string; numbers are not converted to
        /// text.
        /// </summary>
        public static string GetString(this LuaTable table, string name) {
            return table[name] as string;
        }

        public static LuaTable GetTable(this LuaTable table, string name) {
            return table[name] as LuaTable;
        }

        public static LuaFunction GetFunc(this LuaTable table, string name) {
            return table[name] as LuaFunction;
        }

        public static byte[] ToByteArray(this LuaTable table, int length) {
            var array = new byte[length];
            for (var ii = 0; ii < length; ii++) {
                // Script arrays start at 1, so slot ii reads key ii + 1. Every key from 1 to
                // length must hold a number.
                array[ii] = GetByte(table[ii + 1]) ?? throw new InvalidCastException();
            }

            return array;
        }

        /// <summary>
        /// The values of keys 1, 2, ... up to the first missing one; null for a null table.
        /// </summary>
        public static object[] ToArray(LuaTable table) {
            if (table == null) return null;

            var values = new List<object>();
            for (var i = 1; table[i] != null; i++) {
                values.Add(table[i]);
            }

            return values.ToArray();
        }

        /// <summary>
        /// Values that are not a T become default(T).
        /// </summary>
        public static T[] ToArray<T>(LuaTable table) {
            return ToArray(table)?.Select(value => value is T ? (T)value : default(T)).ToArray();
        }
    }
}
