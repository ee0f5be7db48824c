using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Platforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DalbeDex.Core.Modules._Experemental.Common.Objects
{
    /// <summary>
    /// Base of every object a script reaches: a table of named properties, the first four of which
    /// (Hndl, Type, Name, Tag) identify it. The constructor takes a handle and stores the object
    /// in the factory's hash.
    /// </summary>
    public abstract class SPObject : SP_Object, SP_PropertyList
    {
        private readonly SP_Factory _factory;
        private readonly List<SP_ObjectProperty> _properties;
        private readonly List<SPObject> _mediators;

        private readonly SP_ObjectProperty<int> _hndl;
        private readonly SP_ObjectProperty<SP_Type> _type;
        private readonly SP_ObjectProperty<string> _name;
        private readonly SP_ObjectProperty<object> _tag;

        public SPObject(SP_Factory factory)
        {
            _factory = factory;
            _properties = new List<SP_ObjectProperty>();
            _mediators = new List<SPObject>();

            // The identity properties do not go through CreateProperty: an override may need
            // fields of the derived class that are not set yet.
            _hndl = AddProperty(new SPObjectProperty<int>(this, "Hndl", factory.NewHandle()));
            _type = AddProperty(new SPObjectProperty<SP_Type>(this, "Type", null));
            _name = AddProperty(new SPObjectProperty<string>(this, "Name", null));
            _tag = AddProperty(new SPObjectProperty<object>(this, "Tag", null));

            factory.Objects[_hndl.Value] = this;
        }

        #region Properties

        private TProperty AddProperty<TProperty>(TProperty property) where TProperty : SP_ObjectProperty
        {
            // A later property of the same name takes the place of the earlier one.
            var index = _properties.FindIndex(item => item.Name == property.Name);
            if (index < 0)
                _properties.Add(property);
            else
                _properties[index] = property;
            return property;
        }

        private SP_ObjectProperty FindProperty(string name)
        {
            return _properties.FirstOrDefault(item => item.Name == name);
        }

        protected virtual SP_ObjectProperty<T> CreateProperty<T>(string name, T value)
        {
            return new SPObjectProperty<T>(this, name, value);
        }

        /// <summary>
        /// A name registered again with the same type gives the property already registered.
        /// </summary>
        public SP_ObjectProperty<T> RegisterProperty<T>(string name, T value = default(T))
        {
            if (FindProperty(name) is SP_ObjectProperty<T> property)
                return property;
            return AddProperty(CreateProperty(name, value));
        }

        public SP_ObjectEventProperty RegisterEventProperty(string name, int eventId)
        {
            return AddProperty(new SPObjectEventProperty(this, name, eventId));
        }

        /// <summary>
        /// The mediator's properties, except its identity, become this object's; its events are
        /// raised as this object's and it is disposed with this object.
        /// </summary>
        public void RegisterMediator(SPObject mediator)
        {
            _mediators.Add(mediator);
            foreach (var property in mediator._properties)
            {
                switch (property.Name)
                {
                    case "Hndl":
                    case "Type":
                    case "Name":
                    case "Tag":
                        continue;
                }
                if (property is SPObjectEventProperty eventProperty)
                    eventProperty.Owner = this;
                AddProperty(property);
            }
        }

        /// <summary>
        /// The property a script reads or sets by name; null when there is none.
        /// </summary>
        protected virtual SP_ObjectProperty GetProperty(string name)
        {
            return FindProperty(name);
        }

        internal SP_ObjectProperty GetScriptProperty(string name)
        {
            return GetProperty(name);
        }

        public SP_ObjectProperty this[string name] => FindProperty(name);
        public SP_ObjectProperty this[int index] => _properties[index];
        public int Count => _properties.Count;

        SP_Property SP_PropertyList.this[string name] => this[name];
        SP_Property SP_PropertyList.this[int index] => this[index];

        IEnumerator<SP_Property> IEnumerable<SP_Property>.GetEnumerator()
        {
            return _properties.Cast<SP_Property>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets each listed property through its converting setter. An unknown name, or a value
        /// that does not convert, gives WrongProps.
        /// </summary>
        public void Update(SP_PropertyList properties)
        {
            if (properties == null)
                return;
            foreach (var item in properties)
            {
                var property = GetProperty(item.Name);
                if (property == null)
                    throw SPErrModule.WrongProps(item.Name);
                try
                {
                    property.Value = item.Value;
                }
                catch (Exception ex) when (!(ex is PlatformModuleException))
                {
                    throw SPErrModule.WrongProps(item.Name + ": " + (ex.InnerException ?? ex).Message);
                }
            }
        }

        /// <summary>
        /// Removes the object, and its mediators, from the hash, which disposes them.
        /// </summary>
        public void Destroy()
        {
            foreach (var mediator in _mediators)
                Factory.Objects[mediator.Hndl.Value] = null;
            Factory.Objects[Hndl.Value] = null;
        }

        /// <summary>
        /// Must not touch the hash: the hash disposes its objects while enumerating them.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var mediator in _mediators)
                mediator.Dispose();
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Turns a value that came from a script (a number, string, bool, function, handle, table
        /// or property list) into the given type. Null and SPModule.NULL give the default.
        /// </summary>
        public static object FromLua(SP_Factory factory, object value, Type type)
        {
            if (value is LuaTable table && type != typeof(LuaTable))
                value = factory.Converter(typeof(SP_PropertyList)).FromLua(table);

            if (value == null || (value is double number && number == SP.SPModule.NULL))
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            if (type.IsInstanceOfType(value))
                return value;

            var converter = type == typeof(object) ? null : factory.Converter(type);
            if (converter != null)
            {
                var result = value is SP_PropertyList list ? converter.FromPropertyList(list) : converter.FromLua(value);
                return type.IsInstanceOfType(result) ? result : null;
            }

            if (value is SP_PropertyList properties)
            {
                if (type.IsArray)
                {
                    var elementType = type.GetElementType();
                    var items = new List<object>();
                    for (int i = 1; properties[i.ToString()] != null; i++)
                        items.Add(FromLua(factory, properties[i.ToString()].Value, elementType));
                    var array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    return array;
                }

                var obj = Activator.CreateInstance(type);
                if (obj is SP_PropertyListCompatible compatible)
                {
                    compatible.FromList(properties);
                    return obj;
                }
                foreach (var info in type.GetProperties())
                {
                    var property = properties[info.Name];
                    if (property != null && info.CanWrite)
                        info.SetValue(obj, FromLua(factory, property.Value, info.PropertyType));
                }
                return obj;
            }

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
                return Enum.ToObject(underlying, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns a property's value into what a script gets: objects as handles, lists and
        /// classes as tables.
        /// </summary>
        public static object ToLua(SP_Factory factory, object value)
        {
            if (value == null || value is string || value is LuaBase || value.GetType().IsPrimitive)
                return value;
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            var converter = factory.Converter(value.GetType());
            if (converter != null)
                return converter.ToLua(value);
            return DalbeDex.Core.Wrappers.WrapperConverter.ToLua(factory.Platform, value);
        }

        #endregion

        public SP_Factory Factory => _factory;
        public SP_ObjectProperty<int> Hndl => _hndl;
        public SP_ObjectProperty<SP_Type> Type => _type;
        public SP_ObjectProperty<string> Name => _name;
        public SP_ObjectProperty<object> Tag => _tag;
    }
}
