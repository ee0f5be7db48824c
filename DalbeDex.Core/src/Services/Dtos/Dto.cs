using Newtonsoft.Json;

namespace DalbeDex.Services.Dtos {
    // ---
    public class Dto {
    }

    // ---
    public class IDDto : Dto {
        [JsonProperty( "id" )]
        public string ID { get; set; }
    }

    // ---
    public class IDNameDto : IDDto {
        [JsonProperty( "name" )]
        public string Name { get; set; }
    }

    // ---
    public class FileDto : IDDto {
        /// <summary>
        /// Absolute path on the server, beginning with "/" + Base.
        /// </summary>
        [JsonProperty( "url" )]
        public string Url { get; set; }

        /// <summary>
        /// Time of the last change, in milliseconds since 1970 (UTC).
        /// </summary>
        [JsonProperty( "ts" )]
        public long Ts { get; set; }
    }
}
