/*
 * Creates a resources object through the factory's SP module resources type with a null argument,
 * then casts it to SP_RESOURCES, throwing if another type comes back.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.SP.Objects;
using DalbeDex.Core.Modules._Experemental.SP.Types;

namespace DalbeDex.Core.Modules._Experemental.UI.Styles
{
	public class SP_UI_RESOURCES
	{
		public static SP_RESOURCES CreateDefault(SP_Factory factory)
		{
			return (SP_RESOURCES)factory.SPModule.SPResourcesType.Create(null);
		}
	}
}
