/*
 * Firmware entry of a device type, read from JSON with key, name, version text and an integer file
 * version.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class DeviceFirmware : IDEntity
    {
        [JsonProperty("key")]
        public String Key { get; set; }

        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("version")]
        public String Version { get; set; }

        [JsonProperty("file_version")]
        public Int32 FileVersion { get; set; }

        /// <summary>
        /// Not serialized; RemoteManager.GetDevice sets it to the DeviceType whose Firmwares list
        /// holds this entry.
        /// </summary>
        public DeviceType DeviceType { get; set; }
    }
}
