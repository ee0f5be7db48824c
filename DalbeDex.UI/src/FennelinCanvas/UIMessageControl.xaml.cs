/*
 * Shows a transient message card that fades in over one second, stays for a set time, fades out
 * and then clears itself. Messages come either from a style plus arguments, through the four Show*
 * methods that share one ShowInternal, or from a Lua settings table and a platform, through Show.
 * Both paths end in StartShowing, which picks the visible parts and arms a System.Threading.Timer.
 * The timer calls Hide from a pool thread, and the fade-out's completion calls ClearInternal,
 * which disposes that timer and drops any Lua click callback.
 */
namespace DalbeDex.UI.FennelinCanvas
{
    using FontAwesome.WPF;
    using DalbeDex.Core.Luas;
    using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
    using DalbeDex.Core.Modules._Experemental.UI.Objects;
    using DalbeDex.Core.Modules._Experemental.UI.Args;
    using DalbeDex.Core.Modules._Experemental.UI;    
    using DalbeDex.Core.Modules._Experemental.Common.Utils;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Controls;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using DalbeDex.Platforms;
    using System.Threading;
    using DalbeDex.Utils;
    using DalbeDex.Core.Utils;
    using NLua;

    /// <summary>
    /// Логика взаимодействия для UIMessageControl.xaml
    /// </summary>
    public partial class UIMessageControl : UserControl, ISPUIMessageControl
    {
        /// <summary>
        /// Total seconds a message stays up, counting the one-second fade-in; StartShowing
        /// subtracts that second before arming the hide timer.
        /// </summary>
        private static readonly int DEFAULT_DURATION = 5;
        private static readonly Brush DEFAULT_BACKGROUND = Brushes.Gray;
        private static readonly double DEFAULT_WIDTH = 400.0;

        /// <summary>
        /// Pending hide timer, replaced on each show and disposed by ClearInternal; its callback
        /// runs on a pool thread, so it goes through Hide rather than HideInternal.
        /// </summary>
        private Timer _hideMessageTimer;

        /// <summary>
        /// Click callback, set only by the Lua path and kept until ClearInternal drops it.
        /// </summary>
        private Func<bool> _onClick;

        public UIMessageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Success, info, warning and error all run the same ShowInternal through
        /// SPUIHelper.Invoke; only the style passed in makes them look different.
        /// </summary>
        public void ShowSuccess(SP_UI_STYLE style, SPMessageArgs args)
        {
            SPUIHelper.Invoke(() => ShowInternal(style, args));
        }

        public void ShowInfo(SP_UI_STYLE style, SPMessageArgs args)
        {
            SPUIHelper.Invoke(() => ShowInternal(style, args));
        }

        public void ShowWarning(SP_UI_STYLE style, SPMessageArgs args)
        {
            SPUIHelper.Invoke(() => ShowInternal(style, args));
        }

        public void ShowError(SP_UI_STYLE style, SPMessageArgs args)
        {
            SPUIHelper.Invoke(() => ShowInternal(style, args));
        }

        private void ShowInternal(SP_UI_STYLE style, SPMessageArgs args)
        {
            SetTextBlock(this.msgTitle, style, "Header");
            SetTextBlock(this.msgMessage, style, "Message");

            this.border.Background = style.GetBrush("Background") ?? DEFAULT_BACKGROUND;

            int duration;
            // Width and MinWidth are cleared when the style omits them, so a size left by an
            // earlier message does not carry over, since this path never calls ClearInternal.
            if (style.GetDouble("Width") != null)
                this.border.Width = style.GetDouble("Width").Value;
            else
                this.border.ClearValue(WidthProperty);
            if (style.GetDouble("MinWidth") != null)
                this.border.MinWidth = style.GetDouble("MinWidth") ?? DEFAULT_WIDTH;
            else
                this.border.ClearValue(MinWidthProperty);

            duration = style.GetInt32("Duration") ?? DEFAULT_DURATION;

            // The title falls back from the arguments to the style's Header string to empty; the
            // message has no style fallback, and StartShowing collapses whichever text is empty.
            this.msgTitle.Text = args.Header ?? style.GetString("Header") ?? string.Empty;
            this.msgMessage.Text = args.Message ?? string.Empty;

            // The script's icon comes before the style's. Any icon name that does not parse as a
            // FontAwesomeIcon gives no icon, and StartShowing then collapses the icon.
            FontAwesomeIcon? icon = Enum.TryParse(args.icon ?? style.GetString("Icon"), out FontAwesomeIcon iconEnum)
                ? iconEnum as FontAwesomeIcon?
                : null;
            this.msgIcon.Icon = icon ?? FontAwesomeIcon.None;
            this.msgIcon.Foreground = style.GetBrush("IconColor");
            this.msgIcon.Margin = SPUIHelper.GetThickness(style.GetString("IconMargin"));

            this.StartShowing(duration);
        }

        private void SetTextBlock(TextBlock textBlock, SP_UI_STYLE style, string prefix)
        {
            // Keys are the prefix plus a suffix, e.g. prefix Header reads HeaderMargin,
            // HeaderColor, HeaderSize, HeaderBold and HeaderAlignment.
            textBlock.Margin = SPUIHelper.GetThickness(style.GetString(prefix + "Margin"));
            textBlock.Foreground = style.GetBrush(prefix + "Color");
            textBlock.Background = style.GetBrush(prefix + "BackgroundColor");
            textBlock.FontSize = style.GetDouble(prefix + "Size") ?? 14;
            // Only an explicit true gives bold; false or a missing key gives normal weight.
            textBlock.FontWeight = style.GetBool(prefix + "Bold") == true ? FontWeights.Bold : FontWeights.Normal;
            // The integer maps onto WPF's HorizontalAlignment, e.g. 1 gives Center and 2 gives
            // Right; a missing key gives 0, which is Left.
            textBlock.HorizontalAlignment = (HorizontalAlignment)(style.GetInt32(prefix + "Alignment") ?? 0);
        }

        public void Show(Platform platform, LuaTableWrapper settings)
        {
            // On the UI thread the work runs at once; from any other thread Dispatcher.Invoke runs
            // it there and blocks the caller until it ends. Hide and Clear follow the same
            // pattern.
            if (this.Dispatcher.CheckAccess())
                this.ShowInternal(platform, settings);
            else
                this.Dispatcher.Invoke(() => ShowInternal(platform, settings));
        }

        public void Hide(int duration)
        {
            if (this.Dispatcher.CheckAccess())
                this.HideInternal(duration);
            else
                this.Dispatcher.Invoke(() => HideInternal(duration));
        }

        public void Clear()
        {
            if (this.Dispatcher.CheckAccess())
                this.ClearInternal();
            else
                this.Dispatcher.Invoke(() => ClearInternal());
        }

        private void ShowInternal(Platform platform, LuaTableWrapper settings)
        {
            // A missing platform or settings table leaves the current message untouched.
            if (platform == null || settings == null)
                return;

            // Clearing first stops any running fade, disposes the pending timer and drops the
            // previous click callback, so nothing from the earlier message leaks in.
            this.ClearInternal();

            SettingsExtractor.FromLua(this.msgTitle, platform, settings["title"]);
            SettingsExtractor.FromLua(this.msgMessage, platform, settings["message"]);
            SettingsExtractor.FromLua(this.msgIcon, settings["icon"]);

            Brush background = settings.GetBrush("background");
            this.border.Background = background ?? DEFAULT_BACKGROUND;

            double? width = settings.GetDouble("width");
            // The Lua width sets only MinWidth, so the card can still grow wider.
            if (width.HasValue)
                this.border.MinWidth = width.Value;

            int duration = settings.GetInt32("duration") ?? DEFAULT_DURATION;

            LuaFunction click = settings.GetFunc("click");
            if (click != null)
                _onClick = () => platform.RunFunction(click) as bool? == true;

            StartShowing(duration);
        }

        private void StartShowing(int duration)
        {
            // Dropping the old timer keeps an earlier message's pending hide from cutting the new
            // one short.
            _hideMessageTimer?.Dispose();
            _hideMessageTimer = null;

            this.Opacity = 0;
            this.Visibility = Visibility.Visible;

            this.msgTitle.Visibility = string.IsNullOrEmpty(this.msgTitle.Text) ? Visibility.Collapsed : Visibility.Visible;
            this.msgMessage.Visibility = string.IsNullOrEmpty(this.msgMessage.Text) ? Visibility.Collapsed : Visibility.Visible;
            this.msgIcon.Visibility = this.msgIcon.Icon == FontAwesomeIcon.None ? Visibility.Collapsed : Visibility.Visible;

            DoubleAnimation d1 = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(1));
            // After the 1 s fade-in, the timer fires once at (duration - 1) s and then every 10 s;
            // e.g. duration 5 gives a fade-out starting 4 s after full opacity. A duration of 0
            // or less starts the fade-out at once.
            d1.Completed += (s, e) =>
            {
                _hideMessageTimer?.Dispose();
                _hideMessageTimer = new Timer((state) => this.Hide(1), null, Math.Max(duration - 1, 0) * 1000, 10000);
            };
            this.BeginAnimation(OpacityProperty, d1);
        }

        private void HideInternal(int duration)
        {
            this.Opacity = 1.0;
            this.Visibility = Visibility.Visible;

            // The timer path passes 1 second; a handled click passes 0, which fades out at once.
            DoubleAnimation d1 = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(duration));
            d1.Completed += (s, e) =>
            {
                // Only after the fade ends is the control collapsed and cleared, which also
                // disposes the repeating timer so it stops firing.
                this.Visibility = Visibility.Collapsed;
                ClearInternal();
            };
            this.BeginAnimation(OpacityProperty, d1);
        }

        private void ClearInternal()
        {
            // Passing null removes the opacity animation, so Opacity returns to its last set base
            // value.
            this.BeginAnimation(OpacityProperty, null);

            if (_hideMessageTimer != null)
            {
                _hideMessageTimer.Dispose();
                _hideMessageTimer = null;
            }

            if (_onClick != null)
                _onClick = null;

            this.msgTitle.Text = string.Empty;
            this.msgMessage.Text = string.Empty;
            this.msgIcon.Icon = FontAwesomeIcon.None;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Style-based messages never set a callback, so clicking them does nothing; a true
            // result dismisses the message immediately.
            if (_onClick != null && _onClick() == true)
                this.Hide(0);
        }
    }
}
