using System.Collections.Generic;
using Newtonsoft.Json;
using DalbeDex.Services.Dtos.Locales;
using DalbeDex.Services.Dtos.Measurements;

namespace DalbeDex.Services.Dtos.Users {
    // ---
    public class UserDto : IDDto {
        [JsonProperty( "login" )]
        public string Login { get; set; }

        [JsonProperty( "locale" )]
        public LocaleDto Locale { get; set; }

        [JsonProperty( "measurement" )]
        public MeasurementDto Measurement { get; set; }

        [JsonProperty( "icon" )]
        public FileDto Icon { get; set; }

        // Local attributes: kept on this machine, never sent by the server.
        [JsonProperty( "cookie" )]
        public string Cookie { get; set; }

        [JsonProperty( "hash" )]
        public string Hash { get; set; }

        [JsonProperty( "save_password" )]
        public bool SavePassword { get; set; }

        [JsonProperty( "show_console" )]
        public bool ShowConsole { get; set; }

        [JsonProperty( "device_added" )]
        public bool DeviceAdded { get; set; }

        /// <summary>
        /// A user the server has not given an ID (a guest) is unregistered.
        /// </summary>
        public bool IsUnregistered() {
            return string.IsNullOrEmpty( ID );
        }
    }

    // ---
    public class DevicesDto : Dto {
        [JsonProperty( "devices" )]
        public List<IDDto> Devices { get; set; }
    }
}
