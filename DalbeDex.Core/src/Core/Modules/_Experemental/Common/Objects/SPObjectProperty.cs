using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace DalbeDex.Core.Modules._Experemental.Common.Objects
{
    /// <summary>
    /// Typed property of an SPObject. Until a value is set on it, a bound property follows its
    /// binding's parent (a style entry), converted to T.
    /// </summary>
    public class SPObjectProperty<T> : SP_ObjectProperty<T>, SP_ObjectPropertyBinding
    {
        private readonly string _name;
        private SPObject _owner;
        private T _value;
        private bool _isSet;
        private SP_ObjectProperty _parent;
        private T _parentValue;

        public SPObjectProperty(SPObject owner, string name, T value)
        {
            _owner = owner;
            _name = name;
            _value = value;
        }

        public string Name => _name;

        /// <summary>
        /// The object whose factory converts the values; may be null.
        /// </summary>
        public SPObject Owner
        {
            get { return _owner; }
            internal set { _owner = value; }
        }

        public T Value
        {
            get { return _parent != null && !_isSet ? _parentValue : _value; }
            set
            {
                var oldValue = Value;
                if (!EqualityComparer<T>.Default.Equals(oldValue, value))
                {
                    // A handler of ValueChanging may throw to refuse the value.
                    ValueChanging?.Invoke(this, new SPValueEventArgs<T>(oldValue, value));
                    _value = value;
                    _isSet = true;
                    OnValueChanged(new SPValueEventArgs<T>(oldValue, value));
                }
                else
                {
                    _value = value;
                    _isSet = true;
                }
            }
        }

        object SP_Property.Value
        {
            get { return Value; }
            set { Value = (T)SPObject.FromLua(_owner?.Factory, value, typeof(T)); }
        }

        public SP_ObjectPropertyBinding Binding => this;

        /// <summary>
        /// Setting a new parent drops the old one's subscription.
        /// </summary>
        SP_ObjectProperty SP_ObjectPropertyBinding.Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                    return;
                var oldValue = Value;
                if (_parent != null)
                    _parent.Changed -= Parent_Changed;
                _parent = value;
                if (_parent != null)
                {
                    _parentValue = ParentValue();
                    _parent.Changed += Parent_Changed;
                }
                Refresh(oldValue);
            }
        }

        /// <summary>
        /// A style entry that does not convert to T leaves the property at its own value.
        /// </summary>
        private T ParentValue()
        {
            try
            {
                return (T)SPObject.FromLua(_owner?.Factory, _parent.Value, typeof(T));
            }
            catch (Exception)
            {
                return _value;
            }
        }

        private void Parent_Changed(object sender, EventArgs e)
        {
            var oldValue = Value;
            _parentValue = ParentValue();
            Refresh(oldValue);
        }

        private void Refresh(T oldValue)
        {
            var newValue = Value;
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
                OnValueChanged(new SPValueEventArgs<T>(oldValue, newValue));
        }

        protected virtual void OnValueChanged(SPValueEventArgs<T> args)
        {
            ValueChanged?.Invoke(this, args);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<SPValueEventArgs<T>> ValueChanging;
        public event EventHandler<SPValueEventArgs<T>> ValueChanged;
        public event EventHandler Changed;
    }
}
