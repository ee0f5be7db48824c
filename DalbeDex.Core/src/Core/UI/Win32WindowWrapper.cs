/*
 * Adapts a WPF Window to the Windows Forms IWin32Window interface by exposing the window's native
 * handle.
 */
using System;
using System.Windows.Interop;
using WWindow = System.Windows.Window;

namespace DalbeDex.Core.UI
{
    public class Win32WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private readonly WindowInteropHelper _helper;

        public Win32WindowWrapper(WWindow window)
        {
            _helper = new WindowInteropHelper(window);
        }

        /// <summary>
        /// Read on each access. It is IntPtr.Zero until the window's native handle has been
        /// created.
        /// </summary>
        public IntPtr Handle => _helper.Handle;
    }
}
