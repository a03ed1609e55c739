/*
 * Holds one alarm read from JSON: Newtonsoft fills Id, RawTime and Data from "id", "time" and
 * "data", while the ignored members serve display. Time turns RawTime, given as milliseconds since
 * 1970 UTC, into local date-time text in the current culture, and IsRobotAlarm tests the Id prefix
 * regardless of case. Data loses leading whitespace when set.
 */
using System;
using System.Globalization;
using System.Threading;
using Xamarin.Forms;
using Newtonsoft.Json;
using DortaTec.GlobalResources;

namespace EvdaVex.GlobalValues.JSONModels
{
    public class Alarm : DortaTec.GlobalValues.IParentRegisterable
    {
        private string data = string.Empty;
        [JsonIgnoreAttribute ]
        public ImageSource AlarmIcon { get; set; } = ImageSource.FromFile(ResourceContainer.AppResources["State.Stop"].ToString());

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("time")]
        public object RawTime { get; set; }

        [JsonProperty("data")]
        public string Data
        {
            get { return data; }
            set { data = value.TrimStart(); }
        }

        [JsonIgnore]
        public string ParentBaseId { get; set; }

        [JsonIgnore]
        public object Time
        {
            get
            {

                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                double timestampTemp = Convert.ToDouble(RawTime, culture);
                // A raw value of 0 yields empty text; 86400000 gives 2 January 1970 00:00 UTC,
                // shown in local time.
                if (timestampTemp == 0)
                    return string.Empty;

                DateTime timestamp;
                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                dtDateTime = dtDateTime.AddMilliseconds(timestampTemp);
                timestamp = dtDateTime.ToLocalTime();
                return timestamp.ToString(string.Empty, culture);
            }
        }

        [JsonIgnore]
        public bool IsRobotAlarm { get { return this.Id.ToLower().StartsWith("e_robot."); } }


        [JsonIgnore]
        public Color LineBackgroundColor { get; set; }
    }
}
