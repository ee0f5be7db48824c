/*
 * Creates a module style with no arguments and returns it without setting anything.
 */
using DalbeDex.Core.Modules._Experemental.UI.Objects;

namespace DalbeDex.Core.Modules._Experemental.UI.Styles
{
	public class SP_UI_GRID_STYLE
	{
		public static SP_UI_STYLE CreateDefault(SPUIModule module)
		{
			return module.SPStyleType.Create();
		}
	}
}
