/*
 * Abstract base giving subclasses a JSON "id" and an unserialized integer parent id.
 */
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.JSONModels
{
    public abstract class ParentRegisterBase
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonIgnore]
        public int ParentBaseId { get; set; }
    }
}
