using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Common.Objects
{
    /// <summary>
    /// An event of an object and the script's handler for it.
    /// </summary>
    public class SPObjectEventPropertyValue : SP_ObjectEventPropertyValue
    {
        public SPObjectEventPropertyValue(SP_Object sender, int evnt, LuaFunction handler)
        {
            Sender = sender;
            Event = evnt;
            Handler = handler;
        }

        public SP_Object Sender { get; }
        public int Event { get; }
        public LuaFunction Handler { get; }
    }
}
