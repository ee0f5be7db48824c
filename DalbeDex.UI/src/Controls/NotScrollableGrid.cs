using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// The framed grid of the root grids, under the names the grid element uses: the grid that
    /// takes the children and the border around it.
    /// </summary>
    public class NotScrollableGrid : GridEx
    {
        public Grid Container => Content;

        public Border Border => this;
    }
}
