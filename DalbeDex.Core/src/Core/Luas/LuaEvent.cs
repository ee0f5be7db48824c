/*
 * Keeps a set of Lua callbacks that are registered, removed and invoked together. Each callback is
 * also entered in the platform's shared handle table, and the integer returned by Add is that
 * table's handle. Add and Remove hold the platform's SyncRoot lock. Emit calls each handler from a
 * snapshot with the same arguments, then drops the handlers flagged as one-shot under the lock.
 * Clear and Dispose remove every registered callback from both tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLua;
using DalbeDex.Core.Platforms;

namespace DalbeDex.Core.Luas
{
    public class LuaEvent : IDisposable
    {
        private readonly PlatformModule _module;
        /// <summary>
        /// Keyed by the platform handle number, so each key matches an entry in Platform.Handles;
        /// RemoveInternal always removes from both together.
        /// </summary>
        private readonly Dictionary<int, Event> _events;

        public LuaEvent(PlatformModule module)
        {
            _module = module;
            _events = new Dictionary<int, Event>();
        }

        public int Add(LuaFunction handler, bool once = false)
        {
            lock (_module.Platform.SyncRoot)
            {
                var eventState = new Event
                {
                    Handler = handler,
                    Once = once,
                };
                var handle = _module.Platform.Handles.Add(eventState);
                _events.Add(handle.Handle, eventState);
                return handle.Handle;
            }
        }

        public void Remove(int handle)
        {
            lock (_module.Platform.SyncRoot)
            {
                RemoveInternal(handle);
            }
        }

        public void Emit(params object[] args)
        {
            // A snapshot is taken because a handler that calls Add or Remove would otherwise
            // change the dictionary while it is being enumerated.
            var events = _events.ToArray();
            List<int> removeKeys = null;
            foreach (var pairs in events)
            {
                _module.Platform.RunFunction(pairs.Value.Handler, args);
                if (pairs.Value.Once)
                {
                    if (removeKeys == null)
                    {
                        removeKeys = new List<int>();
                    }
                    // One-shot handlers are only collected here and removed after all handlers
                    // have run; a handler added with once=true runs on the first Emit and is gone
                    // for the second.
                    removeKeys.Add(pairs.Key);
                }
            }

            if (removeKeys != null)
            {
                lock (_module.Platform.SyncRoot)
                {
                    foreach (var handle in removeKeys)
                    {
                        RemoveInternal(handle);
                    }
                }
            }
        }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
            var events = _events.ToArray();
            foreach (var pairs in events)
            {
                RemoveInternal(pairs.Key);
            }
        }

        /// <summary>
        /// Dictionary.Remove ignores a key that is not present, so removing an unknown handle
        /// leaves the local map unchanged.
        /// </summary>
        private void RemoveInternal(int handle)
        {
            _events.Remove(handle);
            _module.Platform.Handles.Remove(handle);
        }

        private class Event
        {
            public LuaFunction Handler;

            public bool Once;
        }
    }
}
