// Stand-in for the FontAwesome.WPF package, which no registry here serves.
// It holds only what DalbeDex uses: the icon names it writes and an element that keeps
// Icon, Foreground and Spin. It draws nothing: an icon shows as a blank area of its size.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None,
        CheckCircle,
        CircleOutlineNotch,
        Cog,
        Copy,
        Download,
        ExclamationCircle,
        FolderOpen,
        HandPointerOutline,
        Link,
        Play,
        ShareSquare,
        Square,
        Stop,
        Trash,
        Wifi
    }

    public class ImageAwesome : FrameworkElement
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome), new PropertyMetadata(FontAwesomeIcon.None));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(ImageAwesome), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty SpinProperty =
            DependencyProperty.Register("Spin", typeof(bool), typeof(ImageAwesome), new PropertyMetadata(false));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public bool Spin
        {
            get { return (bool)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }
    }
}
