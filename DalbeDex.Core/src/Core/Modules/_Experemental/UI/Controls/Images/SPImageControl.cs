/*
 * Wraps a WPF Image whose source comes from ImageContext.CreateImageSource. A null or empty path
 * clears the source. The element stays visible but shows nothing.
 */
using System.Windows.Controls;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Images
{
    public class SPImageControl : SPBorderControl<Image>
    {
        public SPImageControl()
        {
        }

        public void SetUri(string path)
        {
            if (path.IsNullOrEmpty())
            {
                Content.Source = null;
                return;
            }

            Content.Source = ImageContext.CreateImageSource(path);
        }
    }
}
