/*
 * Holds one request comment read from JSON ("time", "user", "data"). The constructor starts all
 * three as empty strings, and DateTimeValue turns Time, given as milliseconds since 1970 UTC, into
 * local date-time text in the current culture.
 */
using DortaTec.GlobalResources;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Threading;
using Xamarin.Forms;

namespace EvdaVex.GlobalValues.JSONModels
{
    public class Comment
    {
        [JsonIgnore]
        public ImageSource RequestIcon { get; set; } = ImageSource.FromFile(ResourceContainer.AppResources["Request.Comment.Icon"].ToString());

        [JsonProperty("time")]
        public object Time { get; set; }

        [JsonIgnore]
        public string DateTimeValue
        {
            get
            {
                // A comment whose text equals the empty-list placeholder shows no date.
                if (this.Data.Equals(ResourceContainer.AppResources["List.EmptyData"].ToString()))
                    return string.Empty;

                DateTime timestamp = DateTime.MinValue;
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                double timestampTemp = string.IsNullOrEmpty(Time?.ToString()) ? 0 : Convert.ToDouble(Time, culture);

                // An empty or non-positive time leaves DateTime.MinValue, which is still
                // formatted; 1000 gives 00:00:01 UTC on 1 January 1970, shown in local time.
                if (timestampTemp > 0)
                {
                    DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    dtDateTime = dtDateTime.AddMilliseconds(timestampTemp);
                    timestamp = dtDateTime.ToLocalTime();
                }

                return timestamp.ToString(string.Empty, culture);
            }
        }

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        public Comment()
        {
            this.Time = string.Empty;
            this.User = string.Empty;
            this.Data = string.Empty;
        }
    }
}
