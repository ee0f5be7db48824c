/*
 * Configures a 3D model viewer from Lua settings and exposes rotate, move, scale and restore
 * operations that pass straight through to the control. Each key is optional and applied only when
 * present. fileName is resolved against the platform context folder and opened each time an update
 * includes it.
 */
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.Utils;
using DalbeDex.UI.Controls;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class Model3DViewerElement : UIElement<Model3DViewerControl>
    {
        public Model3DViewerElement(UIElement parent, UIModule module, Model3DViewerControl element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        {
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // This element uses literal key strings instead of FennelinLua constants, so renaming a
            // constant does not change them.
            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(color);
            }

            var showCoordinateSystem = LuaWrapperHelper.GetBool(settings, "coordinateSystem");
            if (showCoordinateSystem != null)
            {
                Element.CoordinateSystem = showCoordinateSystem.Value;
            }

            var showViewCube = LuaWrapperHelper.GetBool(settings, "viewCube");
            if (showViewCube != null)
            {
                Element.ViewCube = showViewCube.Value;
            }

            var fileName = LuaWrapperHelper.GetString(settings, "fileName");
            if (fileName != null)
            {
                // The model is opened again on each update that carries fileName, even when the
                // name is unchanged.
                Element.Open(Module.Platform.Context.Folder.GetPath(fileName));
            }

            var userInput = LuaWrapperHelper.GetBool(settings, "userInput");
            if (userInput != null)
            {
                Element.UserInput = userInput.Value;
            }
        }

        /// <summary>
        /// Passes both rotation amounts unchanged; their units and axes are whatever the control's
        /// Rotate uses.
        /// </summary>
        public void Rotate(double x, double y)
        {
            Element.Rotate(x, y);
        }

        /// <summary>
        /// Passes the three offsets to the control unchanged.
        /// </summary>
        public void Move(double x, double y, double z)
        {
            Element.Move(x, y, z);
        }

        public void Scale(double s)
        {
            Element.Scale(s);
        }

        public void Restore()
        {
            Element.Restore();
        }
    }
}
