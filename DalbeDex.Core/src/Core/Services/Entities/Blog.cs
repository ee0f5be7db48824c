/*
 * Blog post record read from JSON: the string id from IDEntity plus a timestamp, a title, message
 * text and an image id.
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class Blog : IDEntity
    {
        [JsonProperty("ts")]
        public Int64 Ts { get; set; }

        [JsonProperty("title")]
        public String Title { get; set; }

        [JsonProperty("message")]
        public String Message { get; set; }

        [JsonProperty("image_id")]
        public String ImageID { get; set; }
    }
}
