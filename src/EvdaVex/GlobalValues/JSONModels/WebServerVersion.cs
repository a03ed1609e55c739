/*
 * Status reply that reads the server's version text from the JSON "version" key.
 */
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.JSONModels
{
    public class WebServerVersion : RootStatusBase<WebServerVersion>
    {
        [JsonProperty("version")]
        public string ServerVersion { get; set; }
    }
}
