/*
 * Stores the main window's bounds and maximized state in JSON, and adds no fields of its own.
 */
using Newtonsoft.Json;
using System.Windows;

namespace DalbeDex.Core.DataContexts.Users.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MainSettings : WindowSettings
    {
        public MainSettings(Window window) : base(window) { }

        public MainSettings() : this(null) { }
    }
}
