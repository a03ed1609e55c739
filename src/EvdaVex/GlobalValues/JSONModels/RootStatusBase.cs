/*
 * Each closed generic type gets its own static instance slot. Status casts the raw status number
 * to the enum without checking it, and ImportData replaces the slot.
 */
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.JSONModels
{
    public abstract class RootStatusBase<T>
    {
        protected static T instance;

        [JsonProperty("status")]
        public int JsonState { get; set; }

        [JsonIgnore]
        public Enumerations.StatusCode Status => (Enumerations.StatusCode)JsonState;

        public static void ImportData(T data) => instance = data;
    }
}
