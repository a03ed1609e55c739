/*
 * Request payload that carries only an id, serialized under the key "id".
 */
using Newtonsoft.Json;
using EvdaVex.GlobalValues;

namespace EvdaVex.GlobalValues.JSONModels
{
    public class NewRequest : RootSentBase<NewRequest>
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
