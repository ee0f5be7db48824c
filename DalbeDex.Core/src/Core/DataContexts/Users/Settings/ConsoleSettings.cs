/*
 * Keeps the console window's saved layout plus its scroll, send-on-Enter, log width and command
 * history options for JSON storage.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows;

namespace DalbeDex.Core.DataContexts.Users.Settings
{
    /// <summary>
    /// Opt-in serialization means only members marked JsonProperty, including the inherited window
    /// bounds, are written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ConsoleSettings : WindowSettings
    {
        public ConsoleSettings(Window window) : base(window) { }

        /// <summary>
        /// The parameterless constructor lets the JSON reader build an empty instance.
        /// </summary>
        public ConsoleSettings() : this(null) { }

        [JsonProperty("printScroll")]
        public bool PrintScroll { get; set; }

        [JsonProperty("logScroll")]
        public bool LogScroll { get; set; }

        [JsonProperty("sendOnEnter")]
        public bool SendOnEnter { get; set; }

        [JsonProperty("logWidth")]
        public double LogWidth { get; set; }

        /// <summary>
        /// Stays null when the stored JSON has no history entry.
        /// </summary>
        [JsonProperty("history")]
        public List<string> History { get; set; }
    }
}
