/*
 * Type object for an object class T. The type name comes from T's class name, and Create builds an
 * instance of T, marks this type as its Type, applies any given properties and then tells the
 * object hash that it changed.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Types
{
    public class SPObjType<T> : SPTypeBase where T : SPObject
    {
        public SPObjType(SP_Factory factory) : base(factory)
        {
        }

        public T Create(SP_PropertyList properties)
        {
            return (T)CreateInternal(properties);
        }
        public T Create()
        {
            return (T)CreateInternal(null);
        }
        protected override SP_Object CreateInternal(SP_PropertyList properties)
        {
            // T must have a public constructor that takes the factory; otherwise Activator throws
            // MissingMethodException.
            var obj = (T)Activator.CreateInstance(typeof(T), Factory);
            obj.Type.Value = this;
            // Create() passes null, which skips Update and leaves the object with its constructed
            // defaults.
            if (properties != null)
                obj.Update(properties);
            Factory.Objects.OnChanged(EventArgs.Empty);
            return obj;
        }
        protected override string GetName()
        {
            return typeof(T).Name;
        }
    }
}
