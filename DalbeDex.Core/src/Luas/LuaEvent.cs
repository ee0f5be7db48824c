/*
 * Lua-facing event whose handlers are not stored in this object but in the owning module's handle
 * table. Each handler is wrapped in an Event tagged with its LuaEvent, so Emit and Clear act only
 * on their own. Emit does not call handlers directly; it queues each one with the platform
 * together with the arguments.
 */
using System.Linq;
using LuaFunction = NLua.LuaFunction;
using PlatformModule = DalbeDex.Platforms.PlatformModule;

namespace DalbeDex.Luas
{
    public class LuaEvent
    {
        private class Event : LuaElement
        {
            public Event(LuaEvent luaEvent, LuaFunction handler, bool once)
            {
                LuaEvent = luaEvent;
                Handler = handler;
                Once = once;
            }

            public LuaEvent LuaEvent { get; private set; }
            public LuaFunction Handler { get; private set; }
            public bool Once { get; private set; }
        }

        private readonly PlatformModule _module;

        public LuaEvent(PlatformModule module)
        {
            _module = module;
        }

        /// <summary>
        /// The returned handle is the value Remove expects.
        /// </summary>
        public int Add(LuaFunction handler, bool once = false)
        {
            return _module.Handles.Add(new Event(this, handler, once)).Handle;
        }

        public void Remove(int handle)
        {
            RemoveInternal(handle);
        }

        public void Emit(params object[] args)
        {
            foreach (var item in _module.Handles.GetAll<Event>().Where(e => e.LuaEvent == this))
            {
                _module.Platform.AddFunction(item.Handler, args);
                // A one-shot handler is removed right after it is queued, so it runs for this emit
                // only.
                if (item.Once) RemoveInternal(item.Handle);
            }
        }

        public void Clear()
        {
            foreach (var item in _module.Handles.GetAll<Event>().Where(e => e.LuaEvent == this))
                RemoveInternal(item.Handle);
        }

        private void RemoveInternal(int handle)
        {
            _module.Handles.Remove<Event>(handle);
        }
    }
}
