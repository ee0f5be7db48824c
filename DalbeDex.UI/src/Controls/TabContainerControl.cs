using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Tab control whose pages are its items; it holds the page settings that its pages take as
    /// defaults for their headers.
    /// </summary>
    public class TabContainerControl : TabContainerControl2
    {
        public TabContainerControl()
        {
            DefaultPage = new TabContainerPageSettings(null, null);
            ActivePage = new TabContainerPageSettings(null, null);
            DisabledPage = new TabContainerPageSettings(null, null);
        }

        public TabContainerPageSettings DefaultPage { get; set; }

        public TabContainerPageSettings ActivePage { get; set; }

        public TabContainerPageSettings DisabledPage { get; set; }

        public TabControl Tab => this;
    }
}
