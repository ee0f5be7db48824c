/*
 * Code-behind for the AppDevice user control. The constructor only builds the XAML-defined content
 * through InitializeComponent, and this class adds no other logic.
 */
using DalbeDex.App.Commands;
using DalbeDex.App.DataContext;
using DalbeDex.Resources;
using DalbeDex.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DalbeDex.App.Controls
{
    /// <summary>
    /// AppDevice.xaml 的互動邏輯
    /// </summary>
    public partial class AppDevice : UserControl
    {
        /// <summary>
        /// AppDevice
        /// </summary>
        public AppDevice()
        {
            InitializeComponent();
        }
    }
}
