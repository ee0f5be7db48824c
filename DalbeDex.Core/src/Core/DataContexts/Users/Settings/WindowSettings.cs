/*
 * Copies a WPF window's position, size and maximized state into JSON-serializable values and puts
 * them back onto a window.
 */
using Newtonsoft.Json;
using System.Windows;

namespace DalbeDex.Core.DataContexts.Users.Settings
{
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class WindowSettings
    {
        /// <summary>
        /// A null window leaves every value at zero and Maximized false.
        /// </summary>
        public WindowSettings(Window window)
        {
            if (window != null)
            {
                this.Left = window.Left;
                this.Top = window.Top;
                this.Width = window.Width;
                this.Height = window.Height;
                this.Maximized = window.WindowState == WindowState.Maximized;
            }
        }

        public WindowSettings() : this(null) { }

        /// <summary>
        /// The startup location is set to Manual so the window keeps the Left and Top given here
        /// instead of being placed by WPF. A false Maximized never un-maximizes the window.
        /// </summary>
        public void ToWindow(Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = Left;
            window.Top = Top;
            window.Width = Width;
            window.Height = Height;
            if (this.Maximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        [JsonProperty("left")]
        public double Left { get; set; }

        [JsonProperty("top")]
        public double Top { get; set; }

        [JsonProperty("width")]
        public double Width { get; set; }

        [JsonProperty("height")]
        public double Height { get; set; }

        [JsonProperty("maximized")]
        public bool Maximized { get; set; }
    }
}
