/*
 * Stores the monitor window's bounds and maximized state in JSON, and adds no fields of its own.
 */
using Newtonsoft.Json;
using System.Windows;

namespace DalbeDex.Core.DataContexts.Users.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonitorSettings : WindowSettings
    {
        public MonitorSettings(Window window) : base(window) { }

        public MonitorSettings() : this(null) { }
    }
}
