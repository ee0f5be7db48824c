/*
 * Keeps LuaElement objects in a dictionary keyed by random integer handles drawn from [Min, Max),
 * and lets callers add, fetch, check, list and remove them by handle and type. Add stamps the
 * element with this list as owner and a fresh unused handle. Get and Contains accept an element
 * whose type is the requested type or derives from it. Removal is recursive: elements whose Parent
 * is the removed element go first, then the element is disposed and dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalbeDex.Exceptions;

namespace DalbeDex.Luas
{
    public class List
    {
        private const string ERR_HANDLE_OVERFLOW = "All handle busy.";
        private const string ERR_NO_HANDLE = "Handle '{0}' not defined for type '{1}'.";
        private const string ERR_WRONG_TYPE = "Handle '{0}' request type is '{1}', but got '{2}'.";

        private const int DEFAULT_MIN = 0;
        private const int DEFAULT_MAX = int.MaxValue;

        public static Exception NoHandleException<T> (int handle)
        {
            return new PlatformException(ERR_NO_HANDLE, handle, typeof(T).Name);
        }

        private readonly Random _random;
        private readonly Dictionary<int, LuaElement> _items;

        public int Min { get; internal set; }

        public int Max { get; internal set; }

        public List()
        {
            _random = new Random();

            Min = DEFAULT_MIN;
            Max = DEFAULT_MAX;

            _items = new Dictionary<int, LuaElement>();
        }



        /// <summary>
        /// The handle is set before insertion because it becomes the dictionary key; NewHandle
        /// throws when no handle is free, leaving the dictionary unchanged.
        /// </summary>
        public LuaElement Add(LuaElement element)
        {
            element.Owner = this;
            element.Handle = NewHandle();

            _items.Add(element.Handle, element);

            return element;
        }

        /// <summary>
        /// Get throws for a missing or mistyped handle, so nothing is removed in those cases.
        /// </summary>
        public void Remove<T> (int handle)
            where T : LuaElement
        {
            Remove(Get<T>(handle));
        }

        public List<T> GetAll<T>()
            where T : LuaElement
        {
            var result = new List<T>();

            foreach (var item in _items)
            {
                if (item.Value is T)
                {
                    result.Add((T) item.Value);
                }
            }

            return result;
        }

        public void Clear()
        {
            while (_items.Count > 0)
            {
                // Sequentially remove the first element from the list until none remain.
                var first = _items.FirstOrDefault();
                // One removal can also take out children, so the loop rechecks Count instead of
                // iterating a fixed set.
                Remove(first.Value);
            }
        }

        public T Get<T>(int handle)
            where T : LuaElement
        {
            if (!_items.ContainsKey(handle))
            {
                throw NoHandleException<T>(handle);
            }

            var element = _items[handle];
            // A derived element matches, so asking for LuaElement accepts any entry.
            if (!typeof(T).IsAssignableFrom(element.GetType()))
            {
                throw new PlatformException(ERR_WRONG_TYPE, handle, typeof(T).Name, element.GetType().Name);
            }

            return (T) element;
        }

        public bool Contains<T>(int handle) where T : LuaElement
        {
            if (!_items.ContainsKey(handle))
            {
                return false;
            }

            var element = _items[handle];
            if (!typeof(T).IsAssignableFrom(element.GetType()))
            {
                return false;
            }

            return true;
        }

        private int NewHandle()
        {
            // Random.Next excludes Max, so Max - Min handles exist; with Min 0 and Max 3, a fourth
            // Add throws here instead of looping forever below.
            if ((Max - Min) <= _items.Count)
            {
                throw new PlatformException(ERR_HANDLE_OVERFLOW);
            }

            int value;
            do
            {
                value = _random.Next(Min, Max);
            } while (_items.ContainsKey(value));

            return value;
        }

        private void Remove(LuaElement element)
        {
            // ToList snapshots the matches, because the recursive removals change _items during
            // the loop; descendants are disposed before their parent.
            foreach (var child in _items.Where(item => item.Value.Parent == element).ToList())
            {
                Remove(child.Value);
            }

            element.Dispose();

            _items.Remove(element.Handle);
        }
    }
}
