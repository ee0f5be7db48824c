/*
 * Exposes an SPGridControl as an IChildContainer by adding and removing child elements directly on
 * its Content panel's Children.
 */
using System.Collections.Generic;
using System.Windows;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Grids;

namespace DalbeDex.UI.Controls
{
    public class GridEx : SPGridControl, IChildContainer
    {
        public void AddChild(FrameworkElement child)
        {
            Content.Children.Add(child);
        }

        public void RemoveChild(FrameworkElement child)
        {
            Content.Children.Remove(child);
        }
    }
}
