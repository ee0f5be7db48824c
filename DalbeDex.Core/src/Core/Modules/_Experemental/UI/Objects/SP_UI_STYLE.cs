/*
 * Adds nothing to SP_RESOURCES; its only member is a constructor handing the factory to the base.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.SP.Objects;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_STYLE : SP_RESOURCES
    {
        public SP_UI_STYLE(SP_Factory factory) : base(factory)
        {
        }
    }
}
