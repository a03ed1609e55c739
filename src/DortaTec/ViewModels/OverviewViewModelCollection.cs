/*
 * Loads the facility list from the web service and turns it into grouped rows for the overview:
 * one header model per qualifying server and one model per device under it. ReadData guards
 * against overlapping loads with App.Reload. It fills GroupStore with headers while building
 * device models, then in its finally block regroups those device models into DataStore by their
 * header. RefreshCommand starts a load, and IsRefreshing mirrors its state into
 * App.IsRefreshingRunning. ReadFinished is raised at the end of every load that gets past the
 * guard, whether it succeeds, finds a bad status or throws.
 */
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues.JSONModels;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalValues.DataModel;
using Xamarin.Forms;
using DortaTec.Services;

namespace DortaTec.ViewModels
{
    public class OverviewViewModelCollection : BaseViewModel
    {
        private int infoWidth;
        private bool isRefreshing;
        private object selectedItem;

        public OverviewViewModelCollection()
        {
            this.DataStore = new List<object>();
        }

        public event System.EventHandler ReadFinished;

        public ICommand TappedCommand { get; set; }

        public ICommand HoldCommand { get; set; }

        public ICommand RefreshCommand
        {
            get
            {
                // A new Command is built on each read. It marks the refresh as running, then
                // awaits ReadData with the context captured, so the continuation resumes on it.
                return new Command(async () =>
                {
                    this.IsRefreshing = true;

                    await ReadData().ConfigureAwait(true);
                });
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return this.isRefreshing;
            }

            set
            {
                this.isRefreshing = value;
                // Also copied into App.IsRefreshingRunning, so the running refresh is visible
                // outside this view model.
                App.IsRefreshingRunning = this.isRefreshing;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public int InfoWidth
        {
            get => this.infoWidth;

            set
            {
                SetProperty(ref infoWidth, value);
            }
        }

        /// <summary>
        /// Holds one group per header, keyed by the header model, and is rebuilt in place by
        /// ReadData; the list instance itself never changes.
        /// </summary>
        public List<object> DataStore { get; }

        /// <summary>
        /// Header models of the last load; a new list replaces it on each load.
        /// </summary>
        public List<object> GroupStore { get; private set; }

        public object SelectedItem
        {
            get => this.selectedItem;

            set
            {
                SetProperty(ref selectedItem, value);
            }
        }

        /// <summary>
        /// Returns true when the facility status is Ok, and false when it is not or when another
        /// load is running. The early return happens before the try, so a rejected call leaves the
        /// running load's flag, lists and event alone.
        /// </summary>
        public async Task<bool> ReadData()
        {
            if (App.Reload)
            {
                return false;
            }

            List<OverviewViewModel> newData = new List<OverviewViewModel>();

            try
            {
                App.Reload = true;
                // Awaited on the calling (main) thread, so the finally block below updates the
                // bound list and properties there.
                await WebRequesterFactory.DefaultWebRequester.ReadFacilities(true);

                GroupStore = new List<object>();

                if (FacilitiesRoot.Instance.Status == StatusCode.Ok)
                {
                    foreach (var item in FacilitiesRoot.Instance.FilteredFacilities)
                    {
                        // Defaults to the offline text; only ServerState.Online switches it.
                        string serverStateText = ResourceContainer.AppResources["Server.Offline.Text"].ToString();

                        if (item.ServerState == ServerState.Online)
                        {
                            serverStateText = ResourceContainer.AppResources["Server.Online.Text"].ToString();
                        }

                        // Only servers whose name, uppercased and with leading spaces removed,
                        // starts with one of these four prefixes are shown. For example, "
                        // kbox-12" qualifies; other servers are skipped together with their
                        // devices.
                        if (item.ServerName.ToUpper().TrimStart().StartsWith("KBOX") || item.ServerName.ToUpper().TrimStart().StartsWith("ANTBOX") || item.ServerName.ToUpper().TrimStart().StartsWith("NET-I") ||
                            item.ServerName.ToUpper().TrimStart().StartsWith("LEXBOX"))
                        {
                            // The group key puts customer, server and state text on three lines.
                            string groupKey = string.Format(CultureInfo.CurrentCulture, "{0}" + System.Environment.NewLine + "{1}" + System.Environment.NewLine + "{2}", item.CustomerName, item.ServerName, serverStateText);

                            OverviewViewModel keyVM = new OverviewViewModel()
                            {
                                AdditionalDevices = false,
                                DeviceCounter = string.Empty,
                                DeviceImage = null,
                                DeviceImageSelected = null,
                                DeviceStateImageSource = null,
                                Type = DeviceType.Box,
                                HasNotAllCompliance = false,
                                HasNoContract = false,
                                HasRequests = false,
                                HasAlarms = false,
                                AlarmCounter = 0,
                                RequestCounter = 0,
                                Line1 = item.CustomerName,
                                Line2 = item.ServerName,
                                Line3 = serverStateText,
                                MachineImage = ImageSource.FromFile(item.ServerStateImage),
                                ProductionStateImageSource = null,
                                TechnicanConnected = false,
                                GroupID = groupKey,
                                InternalId = item.ServerName,
                                GroupInternalId = item.ServerName
                            };

                            // The header is its own key, and each device model's KeyValue points
                            // to this same instance, which the grouping in the finally block
                            // relies on.
                            keyVM.KeyValue = keyVM;

                            this.GroupStore.Add(keyVM);

                            foreach (var device in item.MachineList)
                            {
                                CreateItemsData(keyVM, device, newData);
                            }
                        }
                    }

                    // Returning inside the try still runs the finally, which publishes the data.
                    return true;
                }

                return false;
            }
            finally
            {
                // Groups device models by their header; a header with no devices gets no group
                // here, though it stays in GroupStore. If the load threw, newData may be partial
                // or empty, and DataStore is rebuilt from that.
                var grouped = newData.GroupBy(r => r.KeyValue);

                this.DataStore.Clear();

                foreach (var item in grouped.ToList())
                {
                    this.DataStore.Add(item);
                }

                OnPropertyChanged(nameof(DataStore));
                this.IsRefreshing = false;
                // Cleared only here, once the facilities are processed, so a second load cannot
                // start while this one fills GroupStore and DataStore.
                App.Reload = false;
                // Raised after the lists and flags are reset, so handlers see the finished state.
                ReadFinished?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds one device row under the given header and appends it to the list; the header's
        /// group IDs are copied so the row stays tied to its server.
        /// </summary>
        private void CreateItemsData(OverviewViewModel key, EvdaVex.GlobalValues.JSONModels.Device device, List<OverviewViewModel> list)
        {
            ImageSource defaultImage;
            ImageSource selectedImage;

            // Machine and Robot have their own image pair; any other type uses the unknown pair.
            switch (device.DeviceType)
            {
                case DeviceType.Machine:
                    defaultImage = ImageSource.FromFile(ResourceContainer.AppResources["State.Machine.Default"].ToString());
                    selectedImage = ImageSource.FromFile(ResourceContainer.AppResources["State.Machine.Selected"].ToString());
                    break;

                case DeviceType.Robot:
                    defaultImage = ImageSource.FromFile(ResourceContainer.AppResources["State.Robot.Default"].ToString());
                    selectedImage = ImageSource.FromFile(ResourceContainer.AppResources["State.Robot.Selected"].ToString());
                    break;

                default:
                    defaultImage = ImageSource.FromFile(ResourceContainer.AppResources["State.Unknown.Default"].ToString());
                    selectedImage = ImageSource.FromFile(ResourceContainer.AppResources["State.Unknown.Selected"].ToString());
                    break;
            }

            // AdditionalDevices is set when the device has more than one sub-device, or for every
            // device while the online-box filter setting is on. A null alarm list makes HasAlarms
            // false, and null lists count as zero.
            OverviewViewModel machineModel = new OverviewViewModel()
            {
                AdditionalDevices = device.DeviceList.Count > 1 || Settings.Instance.GetBoolean("Filter.IsFilterOnlineBox"),
                GroupID = key.GroupID,
                GroupInternalId = key.GroupInternalId,
                InternalId = device.BaseID,
                KeyValue = key,
                DeviceCounter = device.DeviceList.Count.ToString(CultureInfo.CurrentCulture),
                DeviceImage = defaultImage,
                DeviceImageSelected = selectedImage,
                DeviceStateImageSource = null,
                Type = device.DeviceType,
                HasNotAllCompliance = device.ComplianceState != ComplianceState.AllReleases,
                HasNoContract = device.ContractState == ContractState.No,
                HasRequests = device.HasRequests,
                TechnicanConnected = device.TechnicianConnected,
                HasAlarms = device.Alarms?.Count > 0,
                AlarmCounter = device.Alarms?.Count ?? 0,
                RequestCounter = device.Requests?.Count ?? 0,
                Line1 = device.BaseName,
                Line2 = device.BaseType,
                Line3 = device.BaseID,
                MachineImage = device.Image,
                ProductionStateImageSource = device.ProductionStateImage,
                TextColorLine1 = Color.Black,
                TextColorLine2 = Color.Black,
                TextColorLine3 = Color.Black
            };

            // Alarm and request entries are copied one by one into the row's own collections; a
            // null list adds nothing.
            if (device.Alarms != null)
            {
                foreach (var item in device.Alarms)
                {
                    machineModel.Alarms.Add(item);
                }
            }

            if (device.Requests != null)
            {
                foreach (var item in device.Requests)
                {
                    machineModel.Requests.Add(item);
                }
            }

            list.Add(machineModel);
        }
    }
}
