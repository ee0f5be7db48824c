/*
 * Converts between Lua tables and property lists both ways. Reading walks every key of the table
 * and names each property by the key's invariant-culture string. Nested tables are converted
 * recursively, and Lua integers become double. Writing turns names that parse as integers back
 * into integer keys, and passes each value through SPObject.ToLua, so nested lists and objects
 * reach their own converters.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using System;
using System.Globalization;

namespace DalbeDex.Core.Modules._Experemental.Common.Coverters
{
    /// <summary>
    /// A table becomes a property list named by its keys (1, 2 ... for a list), nested tables
    /// nested lists. Lua integers are kept as double, as the list readers expect.
    /// </summary>
    public class SPPropertyListConverter : SPConverter<SP_PropertyList, LuaTable>
    {
        protected override SP_PropertyList FromLuaNotNull(LuaTable value)
        {
            var list = new SPPropertyList();
            foreach (var key in value.Keys)
            {
                var item = value[key];
                if (item is LuaTable table)
                    item = FromLuaNotNull(table);
                else if (item is long number)
                    item = (double)number;
                list.CreateProperty(Convert.ToString(key, CultureInfo.InvariantCulture)).Value = item;
            }
            return list;
        }

        protected override LuaTable ToLuaNotNull(SP_PropertyList value)
        {
            var table = Factory.Platform.NewTable();
            foreach (var property in value)
            {
                object key = property.Name;
                // NumberStyles.Integer accepts a sign and surrounding spaces, so "01" and " 1"
                // also map to key 1.
                if (int.TryParse(property.Name, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
                    key = index;
                table[key] = SPObject.ToLua(Factory, property.Value);
            }
            return table;
        }

        protected override SP_PropertyList FromPropertyListNotNull(SP_PropertyList value)
        {
            return value;
        }
    }
}
