using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.App.Controls.Common
{
    /// <summary>
    /// Shows a bound HTML text, such as a device's description, in a WebBrowser.
    /// </summary>
    public static class WebBrowserHtml
    {
        #region Property & Source

        /// <summary>
        /// HtmlProperty
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached("Html", typeof(string), typeof(WebBrowserHtml), new PropertyMetadata(null, OnHtmlChanged));

        public static string GetHtml(DependencyObject obj)
        {
            return (string)obj.GetValue(HtmlProperty);
        }

        public static void SetHtml(DependencyObject obj, string value)
        {
            obj.SetValue(HtmlProperty, value);
        }

        #endregion

        #region Method

        private static void OnHtmlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // NavigateToString refuses null, so no text shows an empty page.
            (sender as WebBrowser)?.NavigateToString((e.NewValue as string) ?? "<html></html>");
        }

        #endregion
    }
}
