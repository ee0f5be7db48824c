/*
 * Typed read access to a property list for values that come from Lua scripts. Every getter goes
 * through GetValue, which yields null for a missing list or a missing property. Each getter then
 * accepts only the runtime types listed in its checks and returns null for anything else, so
 * callers can apply their own defaults with ??.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.Common.Utils
{
    public static class SPPropertyListHelper
    {
        public static object GetValue(this SP_PropertyList list, string name)
        {
            if (list == null)
            {
                return null;
            }
            return list[name]?.Value;
        }
        /// <summary>
        /// Accepts double, long and int; a string such as "5" or a bool gives null.
        /// </summary>
        public static int? GetInt32(this SP_PropertyList table, string name)
        {
            var value = GetValue(table, name);
            if (value != null)
            {
                // Lua integers arrive as long, other numbers as double, and the cast truncates
                // toward zero, so 3.9 gives 3 and -3.9 gives -3.
                if (value is double)
                    return (int)(double)value;
                if (value is long)
                    return (int)(long)value;
                if (value is int)
                    return (int)value;
            }
            return null;
        }
        /// <summary>
        /// Same narrowing as GetInt32, but byte is also accepted directly; each numeric form is
        /// cast to byte.
        /// </summary>
        public static byte? GetByte(this SP_PropertyList table, string name)
        {
            var value = GetValue(table, name);
            if (value != null)
            {
                if (value is double)
                    return (byte)(double)value;
                if (value is long)
                    return (byte)(long)value;
                if (value is int)
                    return (byte)(int)value;
                if (value is byte)
                    return (byte)value;
            }
            return null;
        }
        /// <summary>
        /// Widens int and long to double; a byte value is not among the accepted types and gives
        /// null.
        /// </summary>
        public static double? GetDouble(this SP_PropertyList table, string name)
        {
            var value = GetValue(table, name);
            if (value != null)
            {
                if (value is int)
                    return (int)value;
                if (value is long)
                    return (long)value;
                if (value is double)
                    return (double)value;
            }
            return null;
        }
        /// <summary>
        /// Only a real bool counts; a number such as 1 or the string "true" gives null.
        /// </summary>
        public static bool? GetBool(this SP_PropertyList table, string name)
        {
            var value = GetValue(table, name);
            if (value != null && value is bool)
                return (bool)value;
            return null;
        }
        public static string GetString(this SP_PropertyList table, string name)
        {
            return GetValue(table, name) as string;
        }
        /// <summary>
        /// Uses the WPF color parser, so a name such as "Red" or a hex form such as "#FF0000" both
        /// work. An unrecognized string makes the parser throw rather than return null.
        /// </summary>
        public static Color? GetColor(this SP_PropertyList table, string name)
        {
            var color = GetString(table, name);
            if (color != null)
                return (Color?)ColorConverter.ConvertFromString(color);
            return null;
        }
        /// <summary>
        /// Each call builds a new brush from the parsed color.
        /// </summary>
        public static SolidColorBrush GetBrush(this SP_PropertyList table, string name)
        {
            var color = GetColor(table, name);
            if (color != null)
                return new SolidColorBrush(color.Value);
            return null;
        }
        public static LuaFunction GetFunc(this SP_PropertyList table, string name)
        {
            return GetValue(table, name) as LuaFunction;
        }
        /// <summary>
        /// Succeeds only when the property itself holds a property list, such as a nested table
        /// already converted to one.
        /// </summary>
        public static SP_PropertyList GetList(this SP_PropertyList table, string name)
        {
            return GetValue(table, name) as SP_PropertyList;
        }
    }
}
