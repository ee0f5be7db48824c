/*
 * Error body RemoteManager parses when a response contains an "error" object.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class ServerError : EntityBase
    {
        [JsonProperty("error")]
        public String Error { get; set; }
    }
}
