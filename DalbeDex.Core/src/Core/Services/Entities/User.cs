/*
 * Logged-in user data: name, icon id, session cookie value, auto-login flag and language go to
 * JSON under the given names, while LoggedIn is not serialized.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class User : EntityBase
    {
        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("icon_id")]
        public String IconID { get; set; }
        
        [JsonProperty("Cookie")]
        public String Cookie { get; set; }

		[JsonProperty("autologin")]
		public Boolean Autologin { get; set; }

        public Boolean LoggedIn { get; set; }

        [JsonProperty("language")]
        public String Language { get; set; }
    }
}
