/*
 * Generic base for objects with localized entries of type T; it adds top-level name and
 * description fields.
 */
using Newtonsoft.Json;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos.Objects {
    // ---
    public class ObjectBaseDto<T> : IDLocaleDto<T> where T : ObjectLocaleDto {
        [JsonProperty( "description" )]
        public string Description { get; set; }

        [JsonProperty( "name" )]
        public string Name { get; set; }
    }
}
