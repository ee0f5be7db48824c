/*
 * ObjectLocaleDto holds a name and description for each locale. ObjectDto is the base for device
 * and developer records and adds icon and image files.
 */
using Newtonsoft.Json;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos.Objects {
    // ---
    public class ObjectLocaleDto : ItemLocaleDto {
        [JsonProperty( "name" )]
        public string Name { get; set; }

        [JsonProperty( "description" )]
        public string Description { get; set; }
    }

    // ---
    public class ObjectDto : ObjectBaseDto<ObjectLocaleDto> {
        [JsonProperty( "icon" )]
        public FileDto Icon { get; set; }

        [JsonProperty( "image" )]
        public FileDto Image { get; set; }
    }
}
