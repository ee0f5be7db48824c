/*
 * Converts segments to and from their table form. Reading hands the table to the property-list
 * converter, then takes Offset and Size from the list; an entry that GetInt32 gives as null
 * becomes 0.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Utils;

namespace DalbeDex.Core.Modules._Experemental.Common.Coverters
{
    /// <summary>
    /// A segment is the table {Offset = ..., Size = ...}.
    /// </summary>
    public class SPSegmentConverter : SPConverter<SPSegment, LuaTable>
    {
        protected override SPSegment FromLuaNotNull(LuaTable value)
        {
            return FromPropertyListNotNull((SP_PropertyList)Factory.Converter<SP_PropertyList>().FromLua(value));
        }

        protected override LuaTable ToLuaNotNull(SPSegment value)
        {
            var table = Factory.Platform.NewTable();
            table["Offset"] = value.Offset;
            table["Size"] = value.Size;
            return table;
        }

        protected override SPSegment FromPropertyListNotNull(SP_PropertyList value)
        {
            // {Offset = 16, Size = 4} gives a segment covering bytes 16 to 19, with Last being 19.
            return new SPSegment(value.GetInt32("Offset") ?? 0, value.GetInt32("Size") ?? 0);
        }
    }
}
