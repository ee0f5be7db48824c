using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;

namespace DalbeDex.Core.Modules._Experemental.Common.Coverters
{
    /// <summary>
    /// The function a script assigns to an event property (obj.OnXxx = f) becomes its handler.
    /// </summary>
    public class SPObjectEventConverter : SPConverter<SP_ObjectEventPropertyValue, LuaFunction>
    {
        protected override SP_ObjectEventPropertyValue FromLuaNotNull(LuaFunction value)
        {
            return new SPObjectEventPropertyValue(null, 0, value);
        }

        protected override LuaFunction ToLuaNotNull(SP_ObjectEventPropertyValue value)
        {
            return (value as SPObjectEventPropertyValue)?.Handler;
        }
    }
}
