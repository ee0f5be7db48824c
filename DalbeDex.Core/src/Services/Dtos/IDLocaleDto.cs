/*
 * JSON shape for a record that has an ID and a list of per-locale entries, each entry keyed by its
 * locale ID.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalbeDex.Services.Dtos {
    // ---
    public class ItemLocaleDto : Dto {
        [JsonProperty( "locale_id" )]
        public string LocaleID { get; set; }
    }

    // ---
    public class IDLocaleDto<T> : IDDto where T : ItemLocaleDto {
        [JsonProperty( "locales" )]
        public List<T> Locales { get; set; }
    }
}
