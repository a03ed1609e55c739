/*
 * Shared login response: Json.NET fills in the session value and the inherited status, and
 * Instance creates the holder on first use unless ImportData has already stored one.
 */
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class LoginRoot : RootStatusBase<LoginRoot>
    {
        private LoginRoot() { }

        [JsonIgnore]
        public static LoginRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new LoginRoot();
                return instance;
            }
        }

        [JsonIgnore]
        public string ServerLink
        {
            // Read from Settings on every access instead of stored, with an empty string passed as
            // the fallback; JsonIgnore keeps it out of the JSON.
            get => Settings.Instance.GetString("Serverlink", "");
        }

        [JsonProperty("session")]
        public string Session { get; set; }
    }
}
