using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    /// <summary>
    /// Base of SPSpeedoControl: the look that SP_UI_SPEEDO sets, as dependency properties that
    /// SPSpeedoControl.xaml binds.
    /// </summary>
    public class SPSpeedoControlBase : UserControl
    {
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(nameof(BackgroundColor), typeof(Brush), typeof(SPSpeedoControlBase));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(SPSpeedoControlBase));
        public static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register(nameof(LabelColor), typeof(Brush), typeof(SPSpeedoControlBase));
        public static readonly DependencyProperty ValueColorProperty = DependencyProperty.Register(nameof(ValueColor), typeof(Brush), typeof(SPSpeedoControlBase));
        public static readonly DependencyProperty ValueWidthProperty = DependencyProperty.Register(nameof(ValueWidth), typeof(double), typeof(SPSpeedoControlBase), new PropertyMetadata(10.0));
        public static readonly DependencyProperty PathColorProperty = DependencyProperty.Register(nameof(PathColor), typeof(Brush), typeof(SPSpeedoControlBase));
        public static readonly DependencyProperty PathWidthProperty = DependencyProperty.Register(nameof(PathWidth), typeof(double), typeof(SPSpeedoControlBase), new PropertyMetadata(1.0));
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(nameof(BorderColor), typeof(Brush), typeof(SPSpeedoControlBase));
        public static readonly DependencyProperty BorderWidthProperty = DependencyProperty.Register(nameof(BorderWidth), typeof(double), typeof(SPSpeedoControlBase), new PropertyMetadata(0.0));

        /// <summary>
        /// Until they are set, the label, value and history colours follow Foreground; setting one
        /// replaces that binding.
        /// </summary>
        public SPSpeedoControlBase()
        {
            SetBinding(LabelColorProperty, new Binding(nameof(Foreground)) { Source = this });
            SetBinding(ValueColorProperty, new Binding(nameof(Foreground)) { Source = this });
            SetBinding(PathColorProperty, new Binding(nameof(Foreground)) { Source = this });
        }

        /// <summary>
        /// Fill of the full arc.
        /// </summary>
        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Text under the value.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public Brush LabelColor
        {
            get { return (Brush)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }

        /// <summary>
        /// Colour of the value arc and the value text.
        /// </summary>
        public Brush ValueColor
        {
            get { return (Brush)GetValue(ValueColorProperty); }
            set { SetValue(ValueColorProperty, value); }
        }

        /// <summary>
        /// Thickness of the value arc.
        /// </summary>
        public double ValueWidth
        {
            get { return (double)GetValue(ValueWidthProperty); }
            set { SetValue(ValueWidthProperty, value); }
        }

        /// <summary>
        /// Colour of the history path of the last values.
        /// </summary>
        public Brush PathColor
        {
            get { return (Brush)GetValue(PathColorProperty); }
            set { SetValue(PathColorProperty, value); }
        }

        public double PathWidth
        {
            get { return (double)GetValue(PathWidthProperty); }
            set { SetValue(PathWidthProperty, value); }
        }

        /// <summary>
        /// Outline of the full arc.
        /// </summary>
        public Brush BorderColor
        {
            get { return (Brush)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
    }
}
