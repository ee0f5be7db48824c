using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Common.Objects
{
    /// <summary>
    /// Event of an object. Its value carries the handler a script assigned (obj.OnXxx = f).
    /// Raise may be called from any thread: it only queues the Lua calls.
    /// </summary>
    public class SPObjectEventProperty : SPObjectProperty<SP_ObjectEventPropertyValue>, SP_ObjectEventProperty
    {
        private readonly int _event;

        public SPObjectEventProperty(SPObject owner, string name, int eventId)
            : base(owner, name, null)
        {
            _event = eventId;
        }

        public int Event => _event;

        /// <summary>
        /// Queues the call's own callback, then the assigned handler, each with args, and tells
        /// the factory (SP_EVENT objects listen there).
        /// </summary>
        public void Raise(LuaFunction callback, params object[] args)
        {
            var factory = Owner.Factory;
            if (callback != null)
                factory.Platform.AddFunction(callback, args);
            var handler = (Value as SPObjectEventPropertyValue)?.Handler;
            if (handler != null)
                factory.Platform.AddFunction(handler, args);
            factory.RaiseEvent(new SPObjectEventPropertyValue(Owner, _event, handler), args);
        }
    }
}
