/*
 * Manufacturer record read from JSON, tied to ObjectType.Manufacturer through its base, with a
 * short id and lists of contacts, devices and blog posts; any list may be null when the JSON omits
 * it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DalbeDex.Core.Services.Entities
{
    public class Manufacturer : ObjectBase
    {
        public Manufacturer()
            : base(ObjectType.Manufacturer)
        {
        }

        #region Properties

        [JsonProperty("short_id")]
        public String ShortID { get; set; }

        [JsonProperty("contacts")]
        public List<Contact> Contacts { get; set; }

        [JsonProperty("devices")]
        public List<Device> Devices { get; set; }

        [JsonProperty("blogs")]
        public List<Blog> Blogs { get; set; }
        #endregion Properties
    }
}
