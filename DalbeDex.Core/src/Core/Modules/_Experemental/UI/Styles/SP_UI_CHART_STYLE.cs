/*
 * SP_UI_CHART_STYLE's default is a fresh module style, created with no arguments or changes.
 */
using DalbeDex.Core.Modules._Experemental.UI.Objects;

namespace DalbeDex.Core.Modules._Experemental.UI.Styles
{
	public class SP_UI_CHART_STYLE
	{
		public static SP_UI_STYLE CreateDefault(SPUIModule module)
		{
			return module.SPStyleType.Create();
		}
	}
}
