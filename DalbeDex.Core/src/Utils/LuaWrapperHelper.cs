using System;
using System.Collections.Generic;
using System.Windows.Media;
using NLua;
using DalbeDex.Core.Luas;
using CoreLuaHelper = DalbeDex.Core.Utils.LuaHelper;

namespace DalbeDex.Utils
{
    /// <summary>
    /// Typed reads from a copied Lua table. A missing key or a value of another kind gives null;
    /// numbers may be long (script integers) or double.
    /// </summary>
    static public class LuaWrapperHelper
    {
        static public int? GetInt32(this object value) => CoreLuaHelper.GetInt32(value);

        static public int? GetInt32(this LuaTableWrapper table, string key) => CoreLuaHelper.GetInt32(table[key]);

        static public byte? GetByte(this LuaTableWrapper table, object key) => CoreLuaHelper.GetByte(table[key]);

        static public double? GetDouble(this LuaTableWrapper table, string key)
        {
            var value = table[key];
            if (value is double || value is long || value is int)
                return Convert.ToDouble(value);
            return null;
        }

        static public bool? GetBool(this LuaTableWrapper table, string key) => table[key] as bool?;

        static public string GetString(this LuaTableWrapper table, string key) => table[key] as string;

        static public LuaTableWrapper GetTable(this LuaTableWrapper table, string key) => table[key] as LuaTableWrapper;

        static public LuaFunction GetFunc(this LuaTableWrapper table, string key) => table[key] as LuaFunction;

        /// <summary>
        /// Named colors and hex forms such as "#FF0000" parse; an unparsable string throws.
        /// </summary>
        static public SolidColorBrush GetBrush(this LuaTableWrapper table, string key)
        {
            var color = table.GetString(key);
            return color == null ? null : new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }

        /// <summary>
        /// Values of keys 1, 2, ... up to the first missing one; values that are not a T become
        /// default(T).
        /// </summary>
        static public T[] ToArray<T>(this LuaTableWrapper table)
        {
            var list = new List<T>();
            for (long i = 1; table[i] != null; i++)
                list.Add(table[i] is T value ? value : default(T));
            return list.ToArray();
        }

        /// <summary>
        /// Bytes of keys 1 to length; every one of them must hold a number.
        /// </summary>
        static public byte[] ToByteArray(this LuaTableWrapper table, int length)
        {
            var array = new byte[length];
            for (int i = 0; i < length; i++)
                array[i] = table.GetByte((long)(i + 1)) ?? throw new InvalidCastException();
            return array;
        }

        /// <summary>
        /// Bytes of keys 1, 2, ... up to the first missing one.
        /// </summary>
        static public byte[] ToByteArray(this LuaTableWrapper table)
        {
            int length = 0;
            while (table[(long)(length + 1)] != null)
                length++;
            return table.ToByteArray(length);
        }
    }
}
