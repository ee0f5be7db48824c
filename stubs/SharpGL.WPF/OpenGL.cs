// Stand-in for SharpGL, which no registry here serves. It is not a renderer: it holds only what
// DalbeDex's GL chart calls (the OpenGL calls, the event args and the WPF control that raises the
// events), and it draws nothing: the control shows as a blank area.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using SharpGL.Enumerations;
using SharpGL.SceneGraph;

namespace SharpGL
{
    public class OpenGL
    {
        public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
        public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;

        public void Clear(uint mask) { }
        public void LoadIdentity() { }
        public void Scale(float x, float y, float z) { }
        public void Translate(float x, float y, float z) { }
        public void Begin(BeginMode mode) { }
        public void Color(byte red, byte green, byte blue, byte alpha) { }
        public void Vertex(double x, double y) { }
        public void End() { }
    }
}

namespace SharpGL.Enumerations
{
    public enum BeginMode
    {
        LineStrip = 3,
    }
}

namespace SharpGL.SceneGraph
{
    public class OpenGLEventArgs : EventArgs
    {
        public OpenGLEventArgs(OpenGL gl)
        {
            OpenGL = gl;
        }

        public OpenGL OpenGL { get; private set; }
    }
}

namespace SharpGL.WPF
{
    public class OpenGLControl : UserControl
    {
        readonly OpenGLEventArgs _args = new OpenGLEventArgs(new OpenGL());

        public event EventHandler<OpenGLEventArgs> OpenGLInitialized;
        public event EventHandler<OpenGLEventArgs> OpenGLDraw;
        public event EventHandler<OpenGLEventArgs> Resized;

        public OpenGLControl()
        {
            Loaded += (s, e) => OpenGLInitialized?.Invoke(this, _args);
            SizeChanged += (s, e) => Resized?.Invoke(this, _args);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            OpenGLDraw?.Invoke(this, _args);
        }
    }
}
