/*
 * Hosts an OpenGL control that paints a ChartScreen through its GL Draw overload. Each draw clears
 * the colour and depth buffers, resets the matrix and calls Screen.Draw when a screen is set.
 * Assigning Screen invalidates the GL control so that it repaints with the new screen.
 */
namespace DalbeDex.UI.Controls.Charts {
    using SharpGL;
    using SharpGL.SceneGraph;
    using System.Windows.Controls;

    public partial class ScreenGLCanvas : UserControl {
        ChartScreen _screen;

        public ScreenGLCanvas() {
            this.InitializeComponent();
            this.ClipToBounds = true;
        }

        void OnInitialized(object sender, OpenGLEventArgs args) {
            this.glControl.ClipToBounds = true;
        }

        void OnResized(object sender, OpenGLEventArgs args) {
        }

        void OnDraw(object sender, OpenGLEventArgs args) {
            OpenGL gl = args.OpenGL;

            gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            gl.LoadIdentity();

            if (this.Screen != null)
                this.Screen.Draw(gl);
        }

        public void Render() {
        }

        #region property

        public ChartScreen Screen { get => _screen; set { _screen = value; this.glControl.InvalidateVisual(); } }
        public bool ShowDrawStat { get; set; }

        #endregion
    }
}
