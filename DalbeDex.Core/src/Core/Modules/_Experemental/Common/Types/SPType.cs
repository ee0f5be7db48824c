/*
 * The root type named "SP_TYPE"; its Type points to itself, which ends the chain of types.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Common.Types
{
    public class SPType : SPTypeBase
    {
        public SPType(SP_Factory factory) : base(factory)
        {
            Type.Value = this;
        }
        protected override string GetName()
        {
            return "SP_TYPE";
        }
    }
}
