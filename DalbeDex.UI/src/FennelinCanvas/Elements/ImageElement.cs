/*
 * Drives an image control from Lua settings. The picture comes either from a file path under the
 * platform context folder or from a graphics resource id. A border around the image takes corner
 * radius, background and padding. Stretch is reset to Fill on every update before the optional
 * stretch key is read. A click callback is queued with the element's handle on mouse up, and the
 * element reports empty text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLua;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class ImageElement : UIElement<ImageControl>
    {
        private LuaFunction _click;

        public ImageElement(UIElement parent, UIModule module, ImageControl element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        { }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            var path = LuaWrapperHelper.GetString(settings, FennelinLua.Uri);
            if (path != null)
            {
                Element.Image.Source = ImageContext.CreateImageSource(Module.Platform.Context.Folder.GetPath(path));
            }

            var resourceId = LuaWrapperHelper.GetInt32(settings, FennelinLua.Image);
            if (resourceId != null)
            {
                // This is applied after the path, so when both Uri and Image are given, the
                // resource id's picture is the one shown.
                Element.Image.Source = Module.Platform.Graphics.CreateSource(resourceId.Value);
            }

            // Because of this reset, an update without a stretch key returns the image to Fill,
            // and a number matching none of the three cases also leaves Fill.
            Element.Image.Stretch = Stretch.Fill;
            var stretch = LuaWrapperHelper.GetInt32(settings, FennelinLua.Stretch);
            if (stretch != null)
            {
                switch ((ImageStretch)stretch.Value)
                {
                    case ImageStretch.None:
                        Element.Image.Stretch = Stretch.None;
                        break;
                    case ImageStretch.Uniform:
                        Element.Image.Stretch = Stretch.Uniform;
                        break;
                    case ImageStretch.Fill:
                        Element.Image.Stretch = Stretch.Fill;
                        break;
                }
            }

            var cornerRadius = LuaWrapperHelper.GetDouble(settings, FennelinLua.CornerRadius);
            if (cornerRadius != null)
            {
                Element.Border.CornerRadius = new CornerRadius(cornerRadius.Value);
            }

            var background = LuaWrapperHelper.GetString(settings, FennelinLua.BackgroundColor);
            if (background != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(background);
                Element.Border.Background = new SolidColorBrush(color);
            }

            var padding = LuaWrapperHelper.GetDouble(settings, FennelinLua.Padding);
            if (padding != null)
            {
                // A single number pads all sides of the border, insetting the image: padding 3
                // gives Thickness(3,3,3,3).
                Element.Border.Padding = new Thickness(padding.Value);
            }

            var click = LuaWrapperHelper.GetFunc(settings, FennelinLua.Click);
            if (click != null)
            {
                // The callback receives only the handle. One handler is kept; a later update only
                // swaps the function it queues.
                if (_click == null)
                {
                    // MouseUp fires for any mouse button, so releasing the right button also
                    // queues the click callback.
                    Element.MouseUp += (s, e) => { Module.Platform.AddFunction(_click, Handle); };
                }
                _click = click;
            }
        }

        protected override string GetTextInternal()
        {
            return string.Empty;
        }
    }
}
