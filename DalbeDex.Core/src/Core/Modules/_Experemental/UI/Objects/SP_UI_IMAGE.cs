/*
 * Wraps an image control as a scriptable object that picks one image path, either from a single
 * Uri or from a list of Uris plus an index. All three properties share one handler, UpdateUri, so
 * changing any of them recomputes the shown image.
 */
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Images;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_IMAGE : SPUIObject<SPImageControl>
    {
        private readonly SP_ObjectProperty<string> _uri;
        private readonly SP_ObjectProperty<string[]> _uris;
        private readonly SP_ObjectProperty<int> _urisNumber;

        public SP_UI_IMAGE(SP_Factory factory, SPImageControl control) : base(factory, factory.SPUIModule.DefaultImageStyle, control)
        {
            _uri = RegisterProperty("Uri", (string) null);
            _uri.ValueChanged += (sender, args) => { UpdateUri(); };

            _uris = RegisterProperty("Uris", (string[])null);
            _uris.ValueChanged += (sender, args) => { UpdateUri(); };

            _urisNumber = RegisterProperty("UrisNumber", 0);
            _urisNumber.ValueChanged += (sender, args) => { UpdateUri(); };

            SetStyle(DefaultStyle);
        }

        public SP_UI_IMAGE(SP_Factory factory) : this(factory, null)
        {
        }

        /// <summary>
        /// Uri wins whenever it is non-null; otherwise Uris[UrisNumber] is used if the index is in
        /// range, and if not, the image is cleared. With Uris {"a.png","b.png"}, UrisNumber 1 shows
        /// b.png, while 2 or -1 clears the image. Paths are resolved through the platform context
        /// folder's GetPath.
        /// </summary>
        private void UpdateUri()
        {
            if (_uri.Value != null)
            {
                Control.SetUri(Factory.Platform.Context.Folder.GetPath(_uri.Value));
            }
            else if (!_uris.Value.IsNullOrEmtpy() && _urisNumber.Value >= 0 && _urisNumber.Value < _uris.Value.Length)
            {
                Control.SetUri(Factory.Platform.Context.Folder.GetPath(_uris.Value[_urisNumber.Value]));
            }
            else
            {
                Control.SetUri(null);
            }
        }

        public SP_ObjectProperty<string> Uri => _uri;
        public SP_ObjectProperty<string[]> Uris => _uris;
        public SP_ObjectProperty<int> UrisNumber => _urisNumber;
    }
}
