/*
 * Adds a JSON "name" field to the string id of IDEntity.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class IDNameEntity : IDEntity
    {
        [JsonProperty("name")]
        public String Name { get; set; }
    }
}
