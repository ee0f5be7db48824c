/*
 * Builds a validator from a script table and writes its settings back out. The table becomes a
 * property list and its Type entry is resolved to an object. The value type is the T of the
 * nearest SPValType<T> base of that object's class, or string when there is none. The matching
 * SPValueValidator<T> is then made by reflection, and its settings are copied from the list.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Common.Utils;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Properties;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Coverters
{
    /// <summary>
    /// A validator is the table {Type = value type (SP_INT32 ...), Format, MinValue, MaxValue,
    /// Step, ShowSteps}; without a value type it validates strings.
    /// </summary>
    public class SPValueValidatorConverter : SPConverter<SP_ValueValidator, LuaTable>
    {
        protected override SP_ValueValidator FromLuaNotNull(LuaTable value)
        {
            return FromPropertyListNotNull((SP_PropertyList)Factory.Converter<SP_PropertyList>().FromLua(value));
        }

        protected override LuaTable ToLuaNotNull(SP_ValueValidator value)
        {
            var table = Factory.Platform.NewTable();
            table["Format"] = value.Format;
            table["MinValue"] = value.MinValue;
            table["MaxValue"] = value.MaxValue;
            table["Step"] = value.Step;
            table["ShowSteps"] = value.ShowSteps;
            return table;
        }

        protected override SP_ValueValidator FromPropertyListNotNull(SP_PropertyList value)
        {
            var valueType = typeof(string);
            // A missing Type gives null here, which skips the loop below and keeps the string
            // default.
            var type = SPObject.FromLua(Factory, value.GetValue("Type"), typeof(SP_Object));
            for (var t = type?.GetType(); t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SPValType<>))
                {
                    valueType = t.GetGenericArguments()[0];
                    break;
                }
            }
            // Activator needs a parameterless constructor on SPValueValidator<T>, and the cast
            // needs that class to implement SP_ValueValidator.
            var validator = (SP_ValueValidator)Activator.CreateInstance(typeof(SPValueValidator<>).MakeGenericType(valueType));
            validator.Format = value.GetString("Format");
            // Bounds and Step are kept as the list holds them, with no conversion to the value
            // type at this point.
            validator.MinValue = value.GetValue("MinValue");
            validator.MaxValue = value.GetValue("MaxValue");
            validator.Step = value.GetValue("Step");
            validator.ShowSteps = value.GetBool("ShowSteps");
            return validator;
        }
    }
}
