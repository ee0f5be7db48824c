/*
 * File entry that also carries the firmware version text from JSON.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class FirmwareInfo : FileInfo
    {
        [JsonProperty("firmware_version")]
        public String FirmwareVersion { get; set; }
    }
}
