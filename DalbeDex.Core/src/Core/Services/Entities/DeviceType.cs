/*
 * Device type read from JSON: an integer key, a name, crypt and store type texts, and its firmware
 * list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class DeviceType : IDEntity
    {
        [JsonProperty("key")]
        public Int32 Key { get; set; }

        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("crypt_type")]
        public String CryptType { get; set; }

        [JsonProperty("store_type")]
        public String StoreType { get; set; }

        /// <summary>
        /// May be null; after RemoteManager.GetDevice, each entry's DeviceType points back to this
        /// object.
        /// </summary>
        [JsonProperty("firmwares")]
        public List<DeviceFirmware> Firmwares { get; set; }
    }
}
