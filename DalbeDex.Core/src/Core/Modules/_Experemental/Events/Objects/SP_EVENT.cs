/*
 * Filters the factory's events by sender and event id, and forwards the matches to this object's
 * OnReceive handlers. On and Off add and remove the handler on Factory.OnEvent. _received records
 * the (object, event) pairs that MODE_ALL has seen. Changing Objects, Events or Mode, or calling
 * Off, clears that set, so a partly gathered round never carries over into new settings.
 */
using System.Collections.Generic;
using System.Linq;

using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;

namespace DalbeDex.Core.Modules._Experemental.Events.Objects
{
    /// <summary>
    /// Listens, once On, to the events of Objects (any object when empty) with the ids in Events
    /// (any event when empty). MODE_ANY raises OnReceive(sender handle, event id, args...) for
    /// each; MODE_ALL raises OnReceive once every object has raised every event.
    /// </summary>
    public class SP_EVENT : SPObject
    {
        private readonly SP_ObjectProperty<SP_Object[]> _objects;
        private readonly SP_ObjectProperty<int[]> _events;
        private readonly SP_ObjectProperty<int> _mode;
        private readonly SP_ObjectEventProperty _onReceive;

        /// <summary>
        /// The set also serves as the lock that guards _on, so On, Off and Reset never interleave.
        /// </summary>
        private readonly HashSet<long> _received;
        private bool _on;

        public SP_EVENT(SP_Factory factory)
            : base(factory)
        {
            _received = new HashSet<long>();

            _objects = RegisterProperty<SP_Object[]>("Objects", null);
            _objects.ValueChanged += (sender, args) => Reset();
            _events = RegisterProperty<int[]>("Events", null);
            _events.ValueChanged += (sender, args) => Reset();
            _mode = RegisterProperty("Mode", SPEventModule.MODE_ANY);
            _mode.ValueChanged += (sender, args) => Reset();
            _onReceive = RegisterEventProperty("OnReceive", SPEventModule.ON_RECEIVE);
        }

        public void On()
        {
            lock (_received)
            {
                // A repeated On returns here, so the handler is never subscribed twice.
                if (_on)
                    return;
                _on = true;
                Factory.OnEvent += Factory_OnEvent;
            }
        }

        public void Off()
        {
            lock (_received)
            {
                if (!_on)
                    return;
                _on = false;
                Factory.OnEvent -= Factory_OnEvent;
                _received.Clear();
            }
        }

        private void Reset()
        {
            lock (_received)
            {
                _received.Clear();
            }
        }

        private void Factory_OnEvent(SPEventArgs args)
        {
            if (args.Sender == this)
                return;
            // Each property is read once, so the filter and the MODE_ALL key and count below all
            // use the same arrays, even if a property changes meanwhile.
            var objects = _objects.Value;
            var events = _events.Value;
            if (objects != null && objects.Length > 0 && !objects.Contains(args.Sender))
                return;
            if (events != null && events.Length > 0 && !events.Contains(args.Event))
                return;

            if (_mode.Value == SPEventModule.MODE_ALL)
            {
                lock (_received)
                {
                    // One entry per (object, event) pair; an empty list counts as one entry.
                    var objectKey = objects != null && objects.Length > 0 ? args.Sender.Hndl.Value : 0;
                    var eventKey = events != null && events.Length > 0 ? args.Event : 0;
                    // The handle fills the high 32 bits and the event id the low 32. The id is
                    // cast to uint so that a negative id does not sign-extend over the handle.
                    // Handle 3 with event 7 gives 0x0000000300000007.
                    _received.Add(((long)objectKey << 32) | (uint)eventKey);
                    // The needed count is objects times events, each at least 1. Two objects and
                    // three events need six distinct pairs, while two objects with no Events need
                    // two. A repeated pair adds nothing to the set.
                    if (_received.Count < System.Math.Max(objects?.Length ?? 0, 1) * System.Math.Max(events?.Length ?? 0, 1))
                        return;
                    // The set is cleared before raising, so the next round starts empty, and Raise
                    // runs outside the lock.
                    _received.Clear();
                }
                _onReceive.Raise(null);
                return;
            }

            // The MODE_ANY arguments are the sender handle, then the event id, then the event's
            // own args. An object[] is spread out, and any other non-null value is appended as one
            // item.
            var values = new List<object> { args.Sender.Hndl.Value, args.Event };
            if (args.Args is object[] items)
                values.AddRange(items);
            else if (args.Args != null)
                values.Add(args.Args);
            _onReceive.Raise(null, values.ToArray());
        }

        public override void Dispose()
        {
            // Unsubscribing first stops the factory from calling this handler while the object is
            // being disposed.
            Off();
            base.Dispose();
        }

        public SP_ObjectProperty<SP_Object[]> Objects => _objects;
        public SP_ObjectProperty<int[]> Events => _events;
        public SP_ObjectProperty<int> Mode => _mode;
        public SP_ObjectEventProperty OnReceive => _onReceive;
    }
}
