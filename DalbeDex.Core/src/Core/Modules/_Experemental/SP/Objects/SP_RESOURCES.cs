/*
 * Holds a resource object whose properties appear on first lookup and can all be reset at once.
 * GetProperty registers an unknown name as an object property set to null. Clear writes one value
 * into every property except the identity fields.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;


namespace DalbeDex.Core.Modules._Experemental.SP.Objects
{
    public class SP_RESOURCES : SPObject
    {
        public SP_RESOURCES(SP_Factory factory)
            : base(factory)
        {
        }

        protected override SP_ObjectProperty GetProperty(string name)
        {
            SP_ObjectProperty p = base.GetProperty(name);
            if (p == null)
            {
                // Names the base lookup does not find are registered here, so later lookups find
                // them through base.GetProperty.
                p = RegisterProperty<object>(name, null);
            }

            return p;
        }

        public void Clear(SP_PropertyList args)
        {
            if (args == null) return;
            // When args["Value"] yields null, every non-identity property is set to null.
            var value = args["Value"]?.Value;
            for (int i = 0; i < Count; i++)
            {
                // Hndl, Type, Name and Tag keep their values.
                switch (this[i].Name)
                {
                    case "Hndl":
                    case "Type":
                    case "Name":
                    case "Tag":
                        break;
                    default:
                        this[i].Value = value;
                        break;
                }
            }
        }
    }
}
