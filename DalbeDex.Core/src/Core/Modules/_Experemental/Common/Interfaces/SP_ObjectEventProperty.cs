using NLua;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// An event of an object; its value holds the script's handler.
    /// </summary>
    public interface SP_ObjectEventProperty : SP_ObjectProperty<SP_ObjectEventPropertyValue>
    {
        void Raise(LuaFunction callback, params object[] args);
    }

    public interface SP_ObjectEventPropertyValue
    {
        SP_Object Sender { get; }
        int Event { get; }
    }
}
