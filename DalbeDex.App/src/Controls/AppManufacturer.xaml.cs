/*
 * Code-behind for the AppManufacturer user control. The constructor only calls
 * InitializeComponent, so the layout and bindings come from the markup.
 */
using DalbeDex.App.Commands;
using DalbeDex.App.Controls.Common;
using DalbeDex.App.DataContext.Common;
using DalbeDex.Resources;
using DalbeDex.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace DalbeDex.App.Controls
{
    /// <summary>
    /// AppManufacturer.xaml 的互動邏輯
    /// </summary>
    public partial class AppManufacturer : UserControl
    {
        /// <summary>
        /// AppManufacturer
        /// </summary>
        public AppManufacturer()
        {
            // This must run before any named element from the markup is used.
            InitializeComponent();
        }
    }
}
