/*
 * Exposes a button control to scripts as a set of named properties. Each property is registered
 * with a default in the constructor, and its ValueChanged handler copies the new value onto
 * Control; image paths are first resolved through the platform's folder. The single image path and
 * the indexed image list share one image slot on the control. UpdateUri chooses between them
 * whenever the list or its index changes. The default style is applied last, once every handler is
 * attached.
 */
using DalbeDex.Core.Modules._Experemental.UI.Controls.Buttons;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Utils;
using DalbeDex.Core.Modules._Experemental.Common.Args;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_BUTTON : SPUIObject<SPButtonControl>
    {
        #region PROPERTIES
        private readonly SP_ObjectProperty<string> _text;
        private readonly SP_ObjectProperty<string> _imageUri;
        private readonly SP_ObjectProperty<double> _imageWidth;
        private readonly SP_ObjectProperty<double> _imageHeight;
        private readonly SP_ObjectProperty<string[]> _imageUris;
        private readonly SP_ObjectProperty<int> _imageUrisNumber;
        #endregion

        public SP_UI_BUTTON(SP_Factory factory, SPButtonControl control)
            : base(factory, factory.SPUIModule.DefaultButtonStyle, control)
        {
            _text = RegisterProperty<string>(nameof(Text), null);
            _text.ValueChanged += (sender, args) => Control.Text = args.NewValue;

            _imageUri = RegisterProperty<string>(nameof(ImageUri), null);
            // A null or empty string clears the image; any other string is turned into a full path
            // by the platform folder before it reaches the control. This handler sets the image
            // directly and does not look at ImageUris, so clearing ImageUri leaves no image until
            // ImageUris or ImageUrisNumber changes again.
            _imageUri.ValueChanged += (sender, args) => Control.SetUri(args.NewValue.IsNullOrEmpty() ? null : Factory.Platform.Context.Folder.GetPath(args.NewValue));

            _imageUris = RegisterProperty<string[]>(nameof(ImageUris), null);
            _imageUris.ValueChanged += (sender, args) => UpdateUri();

            // The index into ImageUris. It defaults to 0, the first entry.
            _imageUrisNumber = RegisterProperty<int>(nameof(ImageUrisNumber), 0);
            _imageUrisNumber.ValueChanged += (sender, args) => UpdateUri();

            _imageWidth = RegisterProperty<double>(nameof(ImageWidth), 0);
            _imageWidth.ValueChanged += (sender, args) => Control.ImageWidth = args.NewValue;

            _imageHeight = RegisterProperty<double>(nameof(ImageHeight), 0);
            _imageHeight.ValueChanged += (sender, args) => Control.ImageHeight = args.NewValue;

            // This runs only after every property and its handler exist, so values set by the
            // style can pass through the handlers to the control.
            SetStyle(DefaultStyle);
        }

        public SP_UI_BUTTON(SP_Factory factory)
            : this(factory, null)
        {
        }
        
        /// <summary>
        /// A non-null ImageUri takes precedence over the list. Otherwise the index must lie in [0,
        /// Length): with ImageUris {"a.png", "b.png"}, a number of 1 shows b.png, while 2 or -1
        /// clears the image.
        /// </summary>
        private void UpdateUri()
        {
            if (_imageUri.Value != null)
            {
                Control.SetUri(Factory.Platform.Context.Folder.GetPath(_imageUri.Value));
            }
            else if (_imageUris.Value != null && _imageUrisNumber.Value >= 0 && _imageUrisNumber.Value < _imageUris.Value.Length)
            {
                Control.SetUri(Factory.Platform.Context.Folder.GetPath(_imageUris.Value[_imageUrisNumber.Value]));
            }
            else
            {
                Control.SetUri(null);
            }
        }

        #region PROPERTIES
        public SP_ObjectProperty<string> Text => _text;
        public SP_ObjectProperty<string> ImageUri => _imageUri;
        public SP_ObjectProperty<string[]> ImageUris => _imageUris;
        public SP_ObjectProperty<int> ImageUrisNumber => _imageUrisNumber;
        public SP_ObjectProperty<double> ImageWidth => _imageWidth;
        public SP_ObjectProperty<double> ImageHeight => _imageHeight;
        #endregion
    }
}
