/*
 * Version text returned by the server's version request, also used by Ping.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class PlarformVersion : EntityBase
    {
        [JsonProperty("version")]
        public String Version { get; set; }
    }
}
