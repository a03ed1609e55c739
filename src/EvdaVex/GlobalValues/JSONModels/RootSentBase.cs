/*
 * Adds a serialized sent flag to the status root; the internal constructor limits subclasses to
 * this assembly.
 */
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.JSONModels
{
    public abstract class RootSentBase<T> : RootStatusBase<T>
    {
        internal RootSentBase() { }

        [JsonProperty("sent")]
        public bool Sent { get; set; }
    }
}
