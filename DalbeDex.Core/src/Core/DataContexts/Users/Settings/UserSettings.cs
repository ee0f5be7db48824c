/*
 * Defines the shape of the user settings JSON file: the per-window settings plus two display
 * flags.
 */
using Newtonsoft.Json;

namespace DalbeDex.Core.DataContexts.Users.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UserSettings
    {
        [JsonProperty("console")]
        public ConsoleSettings Console { get; set; }

        [JsonProperty("monitor")]
        public MonitorSettings Monitor { get; set; }

        [JsonProperty("main")]
        public MainSettings Main { get; set; }

        [JsonProperty("showOpenFolder")]
        public bool ShowOpenFolder { get; set; }

        /// <summary>
        /// Kept nullable so a file without this entry can be told apart from an explicit false. The
        /// loader treats a missing value as true.
        /// </summary>
        [JsonProperty("colorConsole")]
        public bool? ColorConsole { get; set; }
    }
}
