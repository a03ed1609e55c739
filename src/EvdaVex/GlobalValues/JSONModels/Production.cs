/*
 * Production figures for a machine as read from JSON, plus a display color for its state. The
 * counter setters store the raw values. The getters multiply them by Cavity, so whatever is read,
 * and whatever Json.NET writes out again, is the scaled value and not the stored one. ShotCounter
 * also subtracts the rejects before it scales.
 */
using DortaTec.GlobalResources;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvdaVex.GlobalValues.JSONModels
{
    public class Production
    {
        private long rejectCounter;
        private long maxShots;
        private long shotCounter;
        private long cavity;

        [JsonProperty("changeTime")]
        public long ChangeTime { get; set; }

        [JsonProperty("cycleTime")]
        public double CycleTime { get; set; }

        [JsonProperty("state")]
        public Enumerations.ProductionState State { get; set; }

        [JsonProperty("shotCounter")]
        public long ShotCounter
        {
            // With cavity 4, shotCounter 100 and rejectCounter 10, this returns 4 × (100 − 10) =
            // 360, while RejectCounter reads 40. A cavity of 0 makes every scaled counter read 0.
            get => Cavity * (shotCounter - rejectCounter);
            set => shotCounter = value;
        }

        [JsonProperty("maxShots")]
        public long MaxShots
        {
            get => Cavity * maxShots;
            set => maxShots = value;
        }

        [JsonProperty("rejectCounter")]
        public long RejectCounter
        {
            get => Cavity * rejectCounter;
            set => rejectCounter = value;
        }

        [JsonProperty("cavity")]
        public long Cavity
        {
            get => cavity;
            set => cavity = value;
        }

        [JsonIgnore]
        public Color ProductionColor
        {
            get
            {
                // Offline, Running and StandStill map to their own resource colors, and any other
                // state falls back to the black entry. Each looked-up resource must hold a Color,
                // or the cast throws.
                switch (State)
                {
                    case Enumerations.ProductionState.Offline: return (Color)ResourceContainer.AppResources["TorleLixOrange"];
                    case Enumerations.ProductionState.Running: return (Color)ResourceContainer.AppResources["ZENVARELGreen"];
                    case Enumerations.ProductionState.StandStill: return (Color)ResourceContainer.AppResources["TorleLixRed"];
                    default: return (Color)ResourceContainer.AppResources["ZENVARELBlack"];
                }
            }
        }
    }
}
