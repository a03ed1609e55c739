/*
 * Describes one service request from JSON and derives from it the values a list row shows. The
 * state-description code "1" to "4" drives three parallel lookups (localized text, icon and
 * color), and each falls back differently for unknown codes. RawTime is read as milliseconds since
 * the Unix epoch and turned into local time, both as text and as the DateTime that RequestsRoot
 * sorts by. Assigning State updates TechnicanOn, which sets the icon margin and stack height, and
 * an attached ParentDevice can replace the state icon with a lock.
 */
using DortaTec.Controls;
using DortaTec.Extensions;
using DortaTec.GlobalResources;
using DortaTec.GlobalValues;
using DortaTec.ViewModels;
using EvdaVex.GlobalValues;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace EvdaVex.GlobalValues.JSONModels
{
    public class Request : IParentRegisterable
    {
        private Enumerations.RequestState state;
        private bool technicanOn;
        private string contactName = string.Empty;
        private string rawStateDescription = string.Empty;
        private string actionDescription = string.Empty;

        /// <summary>
        /// Written only by the TechnicanOn setter, so until that setter runs it keeps its default
        /// value, as does IconStackHeight.
        /// </summary>
        [JsonIgnore]
        public Thickness IconMargin { get; private set; }

        [JsonIgnore]
        public double IconStackHeight { get; private set; }

        
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("state")]
        public Enumerations.RequestState State
        {
            get
            {
                return state;
            }
            set
            {
                // TechnicanOn is recomputed on every assignment, so a request read with the
                // default state gets its icon layout too.
                state = value;
                TechnicanOn = value == Enumerations.RequestState.TechnicansConnect || value == Enumerations.RequestState.TechnicansConnectComment;
            }
        }
        [JsonProperty("starttime")]
        public object RawTime { get; set; }

        [JsonProperty("contactName")]
        public string ContactName
        {
            get
            {
                return contactName;
            }
            set
            {
                contactName = value;
            }
        }

        [JsonProperty("contactData")]
        public string ContactData { get; set; }

        [JsonProperty("stateDescr")]
        public string RawStateDescription
        {
            get
            {
                return rawStateDescription;
            }
            set
            {
                rawStateDescription = value;
            }
        }

        [JsonProperty("errorDescr")]
        public string ErrorDescription { get; set; }

        [JsonProperty("actionDescr")]
        public string ActionDescription
        {
            get
            {
                // A null value reads back as an empty string, so bindings never see null here.
                if (string.IsNullOrEmpty(actionDescription)) return string.Empty;
                return actionDescription;
            }
            set
            {
                actionDescription = value;
            }
        }

        [JsonProperty("attachments")]
        public CustomList<Attachment> Attachments { get; set; }
        [JsonProperty("comments")]
        public List<Comment> Comments { get; set; }

        

        [JsonIgnore]
        public string StateDescription
        {
            get
            {
                // Codes "1" to "4" pick localized texts. Any other value, including null, is
                // returned unchanged.
                switch (RawStateDescription)
                {
                    case "1":
                        return ResourceContainer.AppResources["MachineRequestStateMachineDown"].ToString();
                    case "2":
                        return ResourceContainer.AppResources["MachineRequestStateImpairedProduction"].ToString();
                    case "3":
                        return ResourceContainer.AppResources["MachineRequestStateNoImpaiment"].ToString();
                    case "4":
                        return ResourceContainer.AppResources["MachineRequestStateTestRequest"].ToString();
                    default:
                        return RawStateDescription;
                }
            }
        }

        [JsonIgnore]
        public string KeyLabelText => Id;

        [JsonIgnore]
        public ImageSource StateImage
        {
            get
            {
                // A known device whose contract is not Yes, or whose compliance is not
                // AllReleases, always shows the lock icon, whatever the request code. With no
                // ParentDevice this check is skipped.
                if (ParentDevice != null &&
                    (ParentDevice.ContractState != Enumerations.ContractState.Yes || ParentDevice.ComplianceState != Enumerations.ComplianceState.AllReleases))
                {
                    return ImageSource.FromFile(ResourceContainer.AppResources["State.Contract.Locked"].ToString());                    
                }
                // Uses the same code table as StateDescription: 1 red, 2 yellow, 3 green, 4 gray.
                switch (RawStateDescription)
                {
                    case "1":
                        return ImageSource.FromFile(ResourceContainer.AppResources["State.Request.Red"].ToString());
                    case "2":
                        return ImageSource.FromFile(ResourceContainer.AppResources["State.Request.Yellow"].ToString());
                    case "3":
                        return ImageSource.FromFile(ResourceContainer.AppResources["State.Request.Green"].ToString());
                    case "4":
                        return ImageSource.FromFile(ResourceContainer.AppResources["State.Request.Gray"].ToString());
                    default:
                        return string.Empty;
                }
            }
        }

        [JsonIgnore]
        public Color StateColor
        {
            get
            {
                // Unlike StateDescription, unknown codes get a dedicated "Unknown" color instead
                // of passing the raw value through.
                switch (RawStateDescription)
                {
                    case "1":
                        return (Color)ResourceContainer.AppResources["StateColor.MachineDown"];
                    case "2":
                        return (Color)ResourceContainer.AppResources["StateColor.ImpairedProduction"];
                    case "3":
                        return (Color)ResourceContainer.AppResources["StateColor.StateNoImpaiment"];
                    case "4":
                        return (Color)ResourceContainer.AppResources["StateColor.TestRequest"];
                    default:
                        return (Color)ResourceContainer.AppResources["StateColor.Unknown"];
                }
            }
        }


        [JsonIgnore]
        public string StartTime
        {
            get
            {
                var culture = Thread.CurrentThread.CurrentCulture;
                // The current culture decides how a string value is parsed, for example which
                // decimal separator is accepted.
                var rawDateTime = Convert.ToDouble(RawTime, culture);
                // Both a missing time and a literal 0 give an empty string instead of the epoch.
                if (rawDateTime == 0) return string.Empty;

                var dateConverted = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The value counts milliseconds from midnight UTC at the epoch: 86,400,000 lands
                // exactly one day later, UTC, before the conversion to local time.
                dateConverted = dateConverted.AddMilliseconds(rawDateTime);
                var dateToLocal = dateConverted.ToLocalTime();

                // An empty format string selects the general date and time pattern of the current
                // culture.
                return dateToLocal.ToString(string.Empty, culture);
            }
        }

        /// <summary>
        /// Same conversion as StartTime, but a zero value gives DateTime.MinValue, which makes such
        /// requests sort last in RequestsRoot.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                var culture = Thread.CurrentThread.CurrentCulture;
                var rawDateTime = Convert.ToDouble(RawTime, culture);
                if (rawDateTime == 0) return DateTime.MinValue;

                var dateConverted = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dateConverted = dateConverted.AddMilliseconds(rawDateTime);
                return dateConverted.ToLocalTime();
            }
        }

        [JsonIgnore]
        public string ParentBaseId { get; set; }

        [JsonIgnore]
        public Enumerations.Visibility IsRobotVisible { get; private set; }

        /// <summary>
        /// Computed from State on each read, whereas TechnicanOn is a stored flag that can also be
        /// set on its own, so the two can differ.
        /// </summary>
        [JsonIgnore]
        public bool IsTechnicanConnected => State == Enumerations.RequestState.TechnicansConnect || State == Enumerations.RequestState.TechnicansConnectComment;

        [JsonIgnore]
        public bool TechnicanOn
        {
            get
            {
                return technicanOn;
            }
            set
            {
                technicanOn = value;
                // A connected technician moves the icon up (top margin 15 instead of 25) and grows
                // the icon stack from 60 to 90 units.
                if (value)
                {
                    IconMargin = new Thickness(1, 15, 0, 0);
                    IconStackHeight = 90;
                }
                else
                {
                    IconMargin = new Thickness(1, 25, 0, 0);
                    IconStackHeight = 60;
                }
            }
        }

        [JsonIgnore]
        public Enumerations.Visibility MachineNameVisibility { get; private set; }

        [JsonIgnore]
        public Device ParentDevice { get; set; }

        [JsonIgnore]
        public Color LineBackgroundColor { get; set; }
    }
}
