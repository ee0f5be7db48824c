/*
 * Application settings: server version, auto-close flag and user are stored as JSON, while the
 * cancel flag and local version live only in memory.
 */
using System;

using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class Settings : EntityBase
    {
        [JsonProperty("server_version")]
        public String ServerVersion { get; set; }

        [JsonProperty("update_window_auto_close")]
        public Boolean? UpdateWindowAutoClose { get; set; }

		[JsonProperty("user")]
		public User User { get; set; }

        public Boolean? CancelUpdate { get; set; }

        public String LocalVersion { get; set; }

        /// <summary>
        /// A changed server version clears any earlier cancel so NeedUpdate can report true again;
        /// an unchanged version keeps it.
        /// </summary>
        public void SetServerVersion(String version)
        {
            if (ServerVersion != version)
                CancelUpdate = null;
            ServerVersion = version;
        }

        /// <summary>
        /// True when the versions differ and the update was not cancelled; equal versions,
        /// including both null, give false.
        /// </summary>
        public Boolean NeedUpdate()
        {
            if (ServerVersion == LocalVersion) return false;
            return CancelUpdate == null || CancelUpdate == false;
        }
    }
}
