/*
 * JSON shapes for developers and their contacts. DeveloperShortDto lists short device records, and
 * DeviceShortDto holds a short developer in turn, so the two types nest inside each other. A
 * contact carries a type and a value, both on itself and in each localized entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Resources;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos.Objects.Developers {
    // ---
    public class DeveloperShortDto : ObjectDto {
        [JsonProperty( "devices" )]
        public List<DeviceShortDto> Devices { get; set; }
    }

    // ---
    public class DeveloperDto : DeveloperShortDto {
        [JsonProperty( "contacts" )]
        public List<ContactDto> Contacts { get; set; }
    }

    // ---
    public class ContactLocaleDto : ObjectLocaleDto {
        [JsonProperty( "type" )]
        public string Type { get; set; }

        [JsonProperty( "value" )]
        public string Value { get; set; }
    }

    // ---
    public class ContactDto : ObjectBaseDto<ContactLocaleDto> {
        [JsonProperty( "type" )]
        public string Type { get; set; }

        [JsonProperty( "value" )]
        public string Value { get; set; }
    }
}
