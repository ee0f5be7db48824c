/*
 * Common base for script type objects. A type is itself an object: the constructor names it
 * through GetName and points its Type at the factory's root type. Creating instances goes through
 * the explicit SP_Type.Create, which subclasses serve by overriding CreateInternal; without an
 * override, Create throws a not-supported error tagged "<Name>:Create".
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Utils;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common
{
    public abstract class SPTypeBase : SPObject, SP_Type
    {
        /// <summary>
        /// GetName is virtual and called here, before the subclass constructor body runs, so an
        /// override must not depend on fields the subclass sets itself.
        /// </summary>
        public SPTypeBase(SP_Factory factory) : base(factory)
        {
            Name.Value = GetName();
            Type.Value = factory.SPTypeType;
        }
        protected abstract string GetName();
        protected virtual SP_Object CreateInternal(SP_PropertyList props)
        {
            throw SPErrModule.NotSupported(Name.Value + ":Create");
        }
        SP_Object SP_Type.Create(SP_PropertyList properties)
        {
            return CreateInternal(properties);
        }
    }
}
