/*
 * A user control that hosts a message panel and two stacked grids and exposes them through
 * properties. The interface's Messages member returns the same panel as the public Messages
 * property. The control subscribes to its own Unloaded event so that the panel is emptied whenever
 * the control leaves the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Grids;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Platforms;

namespace DalbeDex.UI.FennelinCanvas
{
    /// <summary>
    /// Логика взаимодействия для FennelinCanvasControl.xaml
    /// </summary>
    public partial class FennelinCanvasControl : UserControl, IPlatfomControl
    {
        public FennelinCanvasControl()
        {
            InitializeComponent();
            // The upper grid lies over the root grid: its empty area lets the mouse through.
            grid2.Content.Background = null;

            // The control subscribes in its constructor and never unsubscribes, because it only
            // listens to its own event.
            Unloaded += new RoutedEventHandler(FennelinCanvasControl_Unloaded);
        }

        private void FennelinCanvasControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Messages are dropped here rather than kept, so a control that is loaded again starts
            // with an empty panel.
            msgPanel.Clear();
        }

        public UIMessageControl Messages
        {
            get { return msgPanel; }
        }

        public SPGridControl RootGrid
        {
            get { return grid; }
        }

        public SPGridControl SecondGrid
        {
            get { return grid2; }
        }

        ISPUIMessageControl IPlatfomControl.Messages
        {
            get { return msgPanel; }
        }
    }
}
