using System.Windows.Controls;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Images;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// The framed image of the SP UI, under the names the image element uses: the image and the
    /// border that gives it a background, rounded corners and padding.
    /// </summary>
    public class ImageControl : SPImageControl
    {
        public Image Image => Content;

        public Border Border => this;
    }
}
