using System;
using System.Collections.Generic;
using System.Linq;
using DortaTec.TorleLixBase;
using DortaTec.GlobalResources;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvdaVex.GlobalValues.JSONModels
{
    /// <summary>
    /// Facility.
    /// </summary>
    public class Facility : IDisposable, DortaTec.GlobalValues.IParentRegisterable
    {
        #region fields
        
        Enumerations.ServerState serverState = Enumerations.ServerState.Unknown;

        private bool disposed = false;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Facility"/> class.
        /// </summary>
        public Facility()
        {
            InternalMachineList = new List<Device>();
            // Assigned through the property rather than left to the field initializer, so
            // ServerStateString and ServerStateImage hold the offline values from the start.
            ServerState = Enumerations.ServerState.Unknown;
        }

        #region public

        [JsonIgnore]
        public string InternalKey {
            get {
                // ServerName serves as the key, so two facilities with the same server name share
                // one key.
                return ServerName;
            }
        }

        /// <summary>
        /// Gets or sets the name the server.
        /// </summary>
        /// <value>The name the server.</value>
        [JsonProperty("serverName")]
        public string ServerName {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state of the server.
        /// </summary>
        /// <value>The state of the server.</value>
        [JsonProperty("serverState")]
        public Enumerations.ServerState ServerState {
            get {
                return serverState;
            }
            set {
                // Every value except Online, including Unknown, gets the offline text and image.
                // The two strings are only updated here, so ServerState must be assigned through
                // this setter for them to match.
                serverState = value;
                switch (value) {
                    case Enumerations.ServerState.Online:
                        ServerStateString = ResourceContainer.AppResources["Server.Online.Text"].ToString();
                        ServerStateImage = ResourceContainer.AppResources["Box.Online"].ToString();
                        break;
                    default:
                        ServerStateString = ResourceContainer.AppResources["Server.Offline.Text"].ToString();
                        ServerStateImage = ResourceContainer.AppResources["Box.Offline"].ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the customer.
        /// </summary>
        /// <value>The name of the customer.</value>
        [JsonProperty("customerName")]
        public string CustomerName {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the plant.
        /// </summary>
        /// <value>The name of the plant.</value>
        [JsonProperty("plantName")]
        public string PlantName {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state of the server.
        /// </summary>
        /// <value>The state of the server.</value>
        [JsonIgnore]
        public string ServerStateString {
            get;set; 
        }

        /// <summary>
        /// Gets or sets the server state image.
        /// </summary>
        /// <value>The server state image.</value>
        [JsonIgnore]
        public string ServerStateImage {
            get;set;
        }

        /// <summary>
        /// Gets the front image source for Detail and Device View.
        /// </summary>
        /// <value>The front image source.</value>
        [JsonIgnore]
        public ImageSource FrontImageSource {
            get {
                return ImageSource.FromFile(ServerStateImage);
            }
        }

        /// <summary>
        /// Gets or sets the parent base identifier.
        /// </summary>
        /// <value>The parent base identifier.</value>
        [JsonIgnore]
        public string ParentBaseId { get; set; }

        /// <summary>
        /// Gets the machine list.
        /// </summary>
        /// <value>The machine list.</value>
        [JsonIgnore]
        public List<Device> MachineList { 
            get {
                // Builds a new list on every read, sorted by BaseName. When the
                // "Filter.ShowOffline" setting is false, offline devices are dropped. Changes to
                // the returned list do not reach InternalMachineList. Each device's Production
                // must be non-null while the filter is active.
                bool showOfflineMachines = EvdaVex.TorleLixBase.Settings.Instance.GetBoolean("Filter.ShowOffline");
                List<Device> devices = InternalMachineList.OrderBy(f => f.BaseName).ToList();
                if (showOfflineMachines == false) {
                    devices.RemoveAll(delegate (Device device) {
                        return device.Production.State == Enumerations.ProductionState.Offline;
                    });
                }

                List<Device> list = new List<Device>();
                foreach (Device device in devices) {
                    list.Add(device);
                }

                return list;
            }
        }

        /// <summary>
        /// The deserialized list as received. MachineList builds its sorted and filtered copy from
        /// it on each read.
        /// </summary>
        [JsonProperty("machineList")]
        public List<Device> InternalMachineList {
            get;
            set;
        }

        public void SelectItem(Device device) {
            // Only devices in the filtered MachineList are touched, matched by BaseID. Hidden
            // offline devices keep their flag, and if nothing matches, every visible device ends
            // unselected. The device argument must be non-null.
            foreach (Device item in MachineList) {
                if(device.BaseID == item.BaseID) {
                    item.IsSelected = true;
                } else {
                    item.IsSelected = false;
                }
            }
        }

		public Device GetSelectedDevice() {
			// Returns the first selected device in BaseName order among visible ones. Returns null
			// when none is selected or the selected one is filtered out.
			foreach (Device device in MachineList) {
                if (device.IsSelected) {
                    return device;
                }
            }

            return null;
		}

        public void Dispose() {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposed)
                return;

            if (disposing) {

                // Dispose all child elements
                if (InternalMachineList != null) {
                    InternalMachineList.Clear();
                }
            }
            disposed = true;
        }

        #endregion
    }
}
