/*
 * Root of the entities; opt-in means only [JsonProperty] members serialize.
 */
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EntityBase
    {
    }
}
