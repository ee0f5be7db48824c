/*
 * A single statistics event sent by StatisticAdapter.Send. Several JSON keys differ from the
 * property names, such as "ts" for Ts and "device_lua_id" for LuaId. Every field is a string
 * except the long Ts.
 */
using Newtonsoft.Json;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos.Statistics {
    // ---
    public class ActionDto : Dto {
        [JsonProperty( "iid" )]
        public string IID { get; set; }

        [JsonProperty( "ts" )]
        public long Ts { get; set; }

        [JsonProperty( "type" )]
        public string Type { get; set; }

        [JsonProperty( "device_id" )]
        public string DeviceId { get; set; }

        [JsonProperty( "device_lua_id" )]
        public string LuaId { get; set; }

        [JsonProperty( "firmware_id" )]
        public string FirmwareId { get; set; }

        [JsonProperty( "firmware_sn" )]
        public string FirmwareSn { get; set; }

        [JsonProperty( "file_id" )]
        public string FileId { get; set; }
    }
}
