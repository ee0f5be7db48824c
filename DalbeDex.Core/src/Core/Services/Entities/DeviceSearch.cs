/*
 * One device search hit, with the manufacturer as plain text and logo and icon URLs.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class DeviceSearch : IDNameEntity
    {
        [JsonProperty("manufacturer")]
        public String Manufacturer { get; set; }

        /// <summary>
        /// RemoteManager.SearchDevices rewrites this to an absolute URL by prefixing the host, or
        /// to String.Empty when it is missing.
        /// </summary>
        [JsonProperty("logo_url")]
        public String LogoUrl { get; set; }

        [JsonProperty("icon_url")]
        public String IconUrl { get; set; }

        public String GetFullName()
        {
            String str = Name;
            if (Manufacturer != null)
            {
                str += String.Format(" ({0})", Manufacturer);
            }
            return str;
        }
    }
}
