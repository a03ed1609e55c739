/*
 * Holds the fields of a new service request for one device and checks them before a subclass sends
 * it through SendRequest. Validate copies each row view model's entry into the bound properties
 * and marks empty required rows invalid as it goes. The state picker and the device picker
 * translate between a list position and the text shown. GetPickerListData fixes the order of the
 * four localized state texts, and the device list comes from FacilitiesRoot. The constructor
 * registers the instance with the Translator, and StartTranslate sets the title in the current
 * language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using static EvdaVex.GlobalValues.Enumerations;
using Xamarin.Forms;
using DortaTec.GlobalResources;
using System.IO;
using EvdaVex.GlobalValues.DataModel;

namespace DortaTec.ViewModels
{
    public abstract class NewRequestViewBase : DevicePageViewModel
    {
        private bool isVisibleRow0;

        private string id = string.Empty;

        private string deviceName = string.Empty;

        private string errorDescription = string.Empty;

        protected string contactName = string.Empty;

        private string contactTelephone = string.Empty;

        private string counteractiveMeasures = string.Empty;

        private string machineState = string.Empty;

        private string keyLabelText = string.Empty;

        private DateTime timestamp = DateTime.Now;

        private string startTimeText = string.Empty;

        private bool isEditable = true;

        private bool isVisibleRow1 = true;

        private bool isVisibleRow2 = true;

        private bool isVisibleRow3 = true;

        private bool isVisibleRow4 = true;

        private bool isVisibleRow5 = true;

        private bool isRequestsVisible = true;

        public NewRequestViewBase(string server, string deviceNumber, DeviceType deviceType, string customerName)
            : base(server, deviceNumber, deviceType, customerName)
        {
            // Registers this view model with the Translator, then sets the title in the current
            // language right away.
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
        }

        public bool IsEditable
        {
            get => this.isEditable;
            // IsVisible is the inverse of this flag, so its change is raised here as well.
            set
            {
                SetProperty(ref isEditable, value);
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            set
            {
                SetProperty(ref deviceName, value);
            }
        }

        public bool IsCommentsVisible => !this.isRequestsVisible;

        public bool IsRequestsVisible
        {
            get => this.isRequestsVisible;
            // IsCommentsVisible is derived from this flag, so it is raised too; the two are never
            // true at the same time.
            set
            {
                SetProperty(ref isRequestsVisible, value);
                OnPropertyChanged(nameof(IsRequestsVisible));
                OnPropertyChanged(nameof(IsCommentsVisible));
            }
        }

        public bool IsVisible => !this.isEditable;

        public string RequestID
        {
            get
            {
                return this.id;
            }

            set
            {
                SetProperty(ref id, value);
            }
        }

        public string StartTimeText
        {
            get
            {
                return this.startTimeText;
            }

            set
            {
                SetProperty(ref startTimeText, value);
            }
        }

        public string ErrorDescription
        {
            get
            {
                return this.errorDescription;
            }

            set
            {
                SetProperty(ref errorDescription, value);
            }
        }

        /// <summary>
        /// Names longer than 40 characters come back cut to the first 39 plus " ...". For example,
        /// a 50-character name reads as 43 characters. The field keeps the full text, and Validate
        /// checks only for emptiness.
        /// </summary>
        public string ContactName
        {
            get
            {
                if (this.contactName.Length > 40)
                {
                    return this.contactName.Substring(0, 39) + " ...";
                }
                else
                {
                    return this.contactName;
                }
            }

            set
            {
                SetProperty(ref contactName, value);
            }
        }

        public string ContactTelephone
        {
            get
            {
                return this.contactTelephone;
            }

            set
            {
                SetProperty(ref contactTelephone, value);
            }
        }

        /// <summary>
        /// The 0-based position of the device name, as GetSelectedNameIndexData reads it.
        /// </summary>
        public int SelectedMachineIndex
        {
            get
            {
                // Looks the current name up in the device list; gives -1 when it is empty or not
                // listed.
                return GetSelectedNameIndex(this.DeviceName);
            }

            set
            {
                // Writes the field directly, so no change notification is raised for DeviceName;
                // an out-of-range index stores an empty string.
                this.deviceName = GetSelectedNameIndexData(value);
            }
        }

        /// <summary>
        /// Maps the state text to and from its position in GetPickerListData, 0 to 3.
        /// </summary>
        public int SelectedStateIndex
        {
            get
            {
                return GetSelectedIndex(this.MachineState);
            }

            set
            {
                // Uses the int overload, which yields an empty string for an index outside 0 to 3;
                // the field is written without change notification.
                this.machineState = GetSelectedIndexData(value);
            }
        }

        public string MachineState
        {
            get
            {
                // Trimmed on read, so a state made only of spaces counts as empty in Validate.
                return this.machineState.Trim();
            }

            set
            {
                SetProperty(ref machineState, value);
            }
        }

        public string KeyLabelText
        {
            get
            {
                return this.keyLabelText;
            }

            set
            {
                SetProperty(ref keyLabelText, value);
            }
        }

        public string CounteractiveMeasures
        {
            get
            {
                return this.counteractiveMeasures;
            }

            set
            {
                SetProperty(ref counteractiveMeasures, value);
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return this.timestamp;
            }

            set
            {
                SetProperty(ref timestamp, value);
            }
        }

        public bool IsVisibleRow0
        {
            get
            {
                return this.isVisibleRow0;
            }

            set
            {
                SetProperty(ref isVisibleRow0, value);
            }
        }

        public bool IsVisibleRow1
        {
            get
            {
                return this.isVisibleRow1;
            }

            set
            {
                SetProperty(ref isVisibleRow1, value);
            }
        }

        public bool IsVisibleRow2
        {
            get
            {
                return this.isVisibleRow2;
            }

            set
            {
                SetProperty(ref isVisibleRow2, value);
            }
        }

        public bool IsVisibleRow3
        {
            get
            {
                return this.isVisibleRow3;
            }

            set
            {
                SetProperty(ref isVisibleRow3, value);
            }
        }

        public bool IsVisibleRow4
        {
            get
            {
                return this.isVisibleRow4;
            }

            set
            {
                SetProperty(ref isVisibleRow4, value);
            }
        }

        public bool IsVisibleRow5
        {
            get
            {
                return this.isVisibleRow5;
            }

            set
            {
                SetProperty(ref isVisibleRow5, value);
            }
        }

        /// <summary>
        /// Copies the state texts into an ArrayList so they can be bound as a plain IList; each
        /// call builds a fresh list from the resources.
        /// </summary>
        public static IList GetPickerData()
        {
            ArrayList list = new ArrayList();

            list.AddRange(GetPickerListData().ToArray());

            return list;
        }

        public static string FileToBase64String(string fileName)
        {
            // Reads the whole file into memory; File.ReadAllBytes throws if the file cannot be
            // read, and nothing here catches it.
            return Convert.ToBase64String(File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Returns the 0-based position of the device name, or -1 when it is not found.
        /// </summary>
        public static int GetSelectedNameIndex(string entry)
        {
            int index = 0;

            foreach (var machine in FacilitiesRoot.Instance.GetAllDevices())
            {
                // Compares each device's ToString text using the current culture; with duplicate
                // names the first match wins.
                if (machine.ToString().Equals(entry, StringComparison.CurrentCulture))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public static string GetSelectedNameIndexData(int index)
        {
            IList machines = FacilitiesRoot.Instance.GetAllDevices();

            // Index -1 or past the end gives an empty string; for example, with 3 devices an index
            // of 3 returns empty.
            if (index < 0 || index > machines.Count - 1)
            {
                return string.Empty;
            }

            return machines[index].ToString();
        }

        /// <summary>
        /// Returns the found position plus one, and -1 when not found; for example, the second
        /// state text gives 2.
        /// </summary>
        public static int GetSelectedIndexData(string entry)
        {
            int index = GetSelectedIndex(entry);

            if (index > -1)
            {
                index++;
            }

            return index;
        }

        public static int GetSelectedIndex(string entry)
        {
            int index = 0;

            foreach (var state in GetPickerListData())
            {
                // A text that matches none of the current resource strings gives -1.
                if (state.Equals(entry, StringComparison.CurrentCulture))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public static string GetSelectedIndexData(int index)
        {
            List<string> listData = GetPickerListData();

            if (index < 0 || index > listData.Count - 1)
            {
                return string.Empty;
            }

            return listData[index];
        }

        /// <summary>
        /// The order here fixes the state indexes 0 to 3 used by GetSelectedIndex and
        /// GetSelectedIndexData, so reordering changes which index maps to which state.
        /// </summary>
        public static List<string> GetPickerListData()
        {
            return new List<string>
            {
                ResourceContainer.AppResources["MachineRequestStateMachineDown"].ToString(),
                ResourceContainer.AppResources["MachineRequestStateImpairedProduction"].ToString(),
                ResourceContainer.AppResources["MachineRequestStateNoImpaiment"].ToString(),
                ResourceContainer.AppResources["MachineRequestStateTestRequest"].ToString()
            };
        }

        public override void StartTranslate()
        {
            // The base translation runs first; the title is then set to the new-request text.
            base.StartTranslate();

            this.Title = ResourceContainer.AppResources["NewRequest.Title"].ToString();
        }

        /// <summary>
        /// Copies every row's entry into the matching property and returns false if any required
        /// one is empty. All rows are visited, so each failing row gets IsValid false, which gives
        /// it the invalid border. Rows that pass are not reset to valid here. Bindings such as
        /// Attachment, Equipment and StartTime fall to the default case and are not checked.
        /// </summary>
        public bool Validate(IEnumerable<RequestCelllViewModel> models)
        {
            bool isValid = true;

            foreach (var item in models)
            {
                switch (item.Binding)
                {
                    case RequestBinding.ContactData:

                        ContactName = item.Text1;

                        // The emptiness check reads the getter, and its truncation does not change
                        // the result.
                        if (string.IsNullOrEmpty(ContactName))
                        {
                            item.IsValid = false;
                            isValid = false;
                        }

                        break;

                    case RequestBinding.Doing:

                        // Counteractive measures are optional: they are copied but never checked.
                        CounteractiveMeasures = item.Text1;

                        break;

                    case RequestBinding.ErrorDescription:

                        ErrorDescription = item.Text1;

                        if (string.IsNullOrEmpty(this.ErrorDescription))
                        {
                            item.IsValid = false;
                            isValid = false;
                        }

                        break;

                    case RequestBinding.State:

                        MachineState = item.MachineState;

                        // While nothing is chosen, the row's MachineState returns the select
                        // prompt, so the prompt text also counts as missing. This comparison uses
                        // the untrimmed field.
                        if (string.IsNullOrEmpty(MachineState) || this.machineState.Equals(ResourceContainer.AppResources["MachineRequestSelect"].ToString()))
                        {
                            item.IsValid = false;
                            isValid = false;
                        }

                        break;

                    case RequestBinding.Telefon:

                        ContactTelephone = item.Text1;

                        if (string.IsNullOrEmpty(ContactTelephone))
                        {
                            item.IsValid = false;
                            isValid = false;
                        }

                        break;

                    default:
                        break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Subclasses implement the sending and report the outcome as a bool.
        /// </summary>
        public abstract Task<bool> SendRequest();
    }
}
