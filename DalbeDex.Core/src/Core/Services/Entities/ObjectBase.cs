using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    /// <summary>
    /// Base of the catalog objects (devices and manufacturers); the type is fixed by the subclass.
    /// </summary>
    public class ObjectBase : IDNameEntity
    {
        public ObjectBase(ObjectType type)
        {
            Type = type;
        }

        public ObjectType Type { get; private set; }

        [JsonProperty("logo_id")]
        public String LogoID { get; set; }

        [JsonProperty("icon_id")]
        public String IconID { get; set; }
    }
}
