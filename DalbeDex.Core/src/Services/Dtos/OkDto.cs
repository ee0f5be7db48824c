/*
 * Small JSON replies: a success flag, a version string, an error message, and a confirmation with
 * no fields.
 */
using Newtonsoft.Json;

namespace DalbeDex.Services.Dtos {
    // ---
    public class OkDto : Dto {
        [JsonProperty( "ok" )]
        public bool Ok { get; set; }
    }

    // ---
    public class VersionDto : Dto {
        [JsonProperty( "version" )]
        public string Version { get; set; }
    }

    // ---
    public class ErrorDto : Dto {
        [JsonProperty( "message" )]
        public string Message { get; set; }
    }

    // ---
    public class ConfirmDto : Dto {
    }
}
