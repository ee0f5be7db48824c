/*
 * One contact entry of a manufacturer, holding a JSON type field and its value.
 */
using System;

using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class Contact : EntityBase
    {
        [JsonProperty("type")]
        public String Type { get; set; }

        [JsonProperty("value")]
        public String Value { get; set; }
    }
}
