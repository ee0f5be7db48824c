using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Utils;
using System;
using System.Globalization;

namespace DalbeDex.Core.Modules._Experemental.Common.Coverters
{
    /// <summary>
    /// An object comes from a script as its handle, or as its script table; it goes to a script as
    /// that table, {__sp_private = {type = type handle, hndl = handle}}.
    /// </summary>
    public class SPObjConverter : SPConverter<SP_Object, object>
    {
        public const string PRIVATE = "__sp_private";

        protected override SP_Object FromLuaNotNull(object value)
        {
            if (value is LuaTable table)
                value = (table[PRIVATE] as LuaTable)?["hndl"];
            if (value is double || value is long || value is int)
                return Factory.Objects[Convert.ToInt32(value, CultureInfo.InvariantCulture)];
            return null;
        }

        protected override object ToLuaNotNull(SP_Object value)
        {
            var table = Factory.Platform.NewTable();
            var context = Factory.Platform.NewTable();
            context["type"] = value.Type.Value?.Hndl.Value;
            context["hndl"] = value.Hndl.Value;
            table[PRIVATE] = context;
            return table;
        }

        protected override SP_Object FromPropertyListNotNull(SP_PropertyList value)
        {
            return FromLuaNotNull(value.GetList(PRIVATE).GetValue("hndl"));
        }
    }
}
