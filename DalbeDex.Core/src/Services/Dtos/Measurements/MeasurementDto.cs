/*
 * A named measurement system in JSON: its id, name and code.
 */
using Newtonsoft.Json;

namespace DalbeDex.Services.Dtos.Measurements {
    // ---
    public class MeasurementDto : IDNameDto {
        [JsonProperty( "code" )]
        public string Code { get; set; }
    }
}
