/*
 * Stores objects by integer handle under one lock and keeps a separate list of the ones that also
 * implement SP_Type, so they can be found by concrete type. Setting a handle to null disposes and
 * removes its object, and setting a non-null value adds one; each real change raises Changed while
 * the lock is held. Dispose disposes every stored object and empties the map.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace DalbeDex.Core.Modules._Experemental.Common {
    public class SPHash<T> : SP_Hash, IDisposable where T : class, SP_Object {
        private readonly Dictionary<int, T> _items;
        private readonly List<SP_Type> _types;

        private readonly object _syncRoot;

        public SPHash() {
            _items = new Dictionary<int, T>();
            _types = new List<SP_Type>();
            _syncRoot = new object();
        }

        /// <summary>
        /// Matches only the exact runtime type, not subclasses, and returns the first match or
        /// null.
        /// </summary>
        public TObj GetType<TObj>() where TObj :class, SP_Type {
            foreach(var item in _types) {
                if(item.GetType() == typeof(TObj)) return (TObj)item;
            }
            return null;
        }

        public IEnumerable<SP_Type> GetTypes() => _types;

        /// <summary>
        /// Copies the matches into a new list while holding the lock, so callers can enumerate the
        /// result while the hash changes; unlike GetType, subclasses of TObj match here.
        /// </summary>
        public IEnumerable<TObj> Get<TObj>() where TObj : class, SP_Object {
            var result = new List<TObj>();
            lock(_syncRoot) {
                foreach(var kv in _items) { if(typeof(TObj).IsAssignableFrom(kv.Value.GetType())) result.Add(kv.Value as TObj); }
            }
            return result;
        }

        public void Dispose() {
            foreach(var kv in _items) { kv.Value.Dispose(); }
            _items.Clear();
        }

        /// <summary>
        /// The getter takes the same lock as the setter.
        /// </summary>
        public T this[int hndl] {
            get { lock(_syncRoot) { return _items.ContainsKey(hndl) ? _items[hndl] : null; } }
            set {
                lock(_syncRoot) {
                    if(value == null) {
                        if(_items.ContainsKey(hndl)) {
                            var obj = _items[hndl];
                            if(obj is IDisposable disposable) { disposable.Dispose(); }
                            if(obj is SP_Type objWithTypes) _types.Remove(objWithTypes);
                            _items.Remove(hndl);

                            OnChanged(EventArgs.Empty);
                        }
                    } else {
                        // Add throws on a handle already in use, so replacing an object needs a
                        // null assignment first.
                        if(value is SP_Type objWithTypes) _types.Add(objWithTypes);
                        _items.Add(hndl, value);

                        OnChanged(EventArgs.Empty);
                    }
                }
            }
        }
        SP_Object SP_Hash.this[int hndl] {
            get => this[hndl];
            // A value that is not a T becomes null through the cast, which removes whatever the
            // handle holds.
            set => this[hndl] = value as T;
        }

        public event EventHandler Changed;
        public void OnChanged(EventArgs args) => Changed?.Invoke(this, args);
    }
}
