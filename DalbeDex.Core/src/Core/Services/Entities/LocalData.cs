/*
 * Locally stored data set: lists of manufacturers and devices, a list of recent strings and a
 * language text, each mapped by its JSON property name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class LocalData : EntityBase
    {
		[JsonProperty("manufacturers")]
		public List<Manufacturer> Manufacturers { get; set; }

		[JsonProperty("devices")]
		public List<Device> Devices { get; set; }

		[JsonProperty("recent")]
		public List<String> Recent { get; set; }

        [JsonProperty("language")]
        public String Language { get; set; }
    }
}
