/*
 * Code-behind for a chart control that makes itself its own data context, so its markup can bind
 * to the Labels and YFormatter properties below.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace DalbeDex.UI.Controls.Charts {
    /// <summary>
    /// Interaction logic for LineralChartControl.xaml
    /// </summary>
    public partial class LineralChartControl : UserControl {
        public LineralChartControl() {
            InitializeComponent();
            // Runs after InitializeComponent and points bindings at this control instance.
            DataContext = this;
        }

        public string[] Labels { get; set; }
        /// <summary>
        /// Maps a Y value to its display text.
        /// </summary>
        public Func<double, string> YFormatter { get; set; }
    }
}
