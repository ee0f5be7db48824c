/*
 * Groups a user's data: full developer and device records, plus a "recent" list of plain strings,
 * each mapped from its JSON key by Newtonsoft.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using DalbeDex.Core.Services.Dtos.Objects.Developers;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos.Users {
    // ---
    public class UserDataDto : Dto {
        [JsonProperty( "developers" )]
        public List<DeveloperDto> Developers { get; set; }

        [JsonProperty( "devices" )]
        public List<DeviceDto> Devices { get; set; }

        [JsonProperty( "recent" )]
        public List<string> Recent { get; set; }
    }
}
