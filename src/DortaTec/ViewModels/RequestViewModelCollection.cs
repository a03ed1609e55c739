/*
 * Loads every request of every facility into a flat list of RequestViewModel items for a list
 * view. ReadData fetches the facilities, then links each request to its device, parent and
 * facility before wrapping it. RefreshCommand runs ReadData on a worker task and signals progress
 * through IsRefreshing. SetAction is the caller's hook after each load, since Requests is a plain
 * list that raises no change notices.
 */
namespace DortaTec.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using EvdaVex.GlobalValues;
    using EvdaVex.GlobalValues.DataModel;
    using Xamarin.Forms;

    public class RequestViewModelCollection : BaseViewModel
    {
        private object selectedItem;
        public RequestViewModelCollection()
            : base()
        {
            this.Requests = new List<RequestViewModel>();
        }

        public List<RequestViewModel> Requests
        {
            get; set;
        }

        public ICommand TappedCommand
        {
            get; set;
        }

        public ICommand HoldCommand
        {
            get; set;
        }

        /// <summary>
        /// Each read creates a new Command. Executing it starts ReadData on a pool thread through
        /// Task.Run and returns without waiting, so the IsRefreshing notices come from that thread.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                    Task.Run(async () =>
                    {
                        IsRefreshing = true;
                        try
                        {
                            await this.ReadData().ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            // A failed load is shown in the default info box rather than being
                            // lost inside the detached task.
                            Services.InfoBox.DefaultBox.ShowMessage(e);
                        }
                        finally
                        {
                            this.IsRefreshing = false;
                        }
                    }).ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Backed by the static App.IsRefreshingRunning, so every instance and other App code share
        /// one flag. The setter raises a change notice even when the value is unchanged.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return App.IsRefreshingRunning;
            }
            set
            {
                App.IsRefreshingRunning = value;
                this.OnPropertyChanged(nameof(this.IsRefreshing));

            }
        }

        public object SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                this.selectedItem = value;
                this.OnPropertyChanged(nameof(this.SelectedItem));
            }
        }

        public Action SetAction { get; set; }

        public async Task ReadData()
        {
            try
            {
                // Reload is true only while facilities are fetched. The finally block also resets
                // it when ReadFacilities throws.
                App.Reload = true;
                // If the fetch throws, the clearing of Requests below is skipped, so the previous
                // list remains.
                await WebRequesterFactory.DefaultWebRequester.ReadFacilities(true).ConfigureAwait(false);
                App.Reload = false;

                //reading data
                this.Requests.Clear();

                if (FacilitiesRoot.Instance.Facilities != null)
                {
                    foreach (var facility in FacilitiesRoot.Instance.Facilities)
                    {
                        foreach (var device in facility.MachineList)
                        {
                            foreach (var request in device.Requests)
                            {
                                request.ParentDevice = device;
                                request.ParentDevice.Root = facility;
                                this.Requests.Add(new RequestViewModel(request));
                            }

                            // Sub-device requests also get the machine as Parent, so
                            // RequestViewModel.DeviceName shows the machine name before the
                            // sub-device name.
                            foreach (var subDevice in device.DeviceList)
                            {
                                foreach (var request in subDevice.Requests)
                                {
                                    request.ParentDevice = subDevice;
                                    request.ParentDevice.Parent = device;
                                    request.ParentDevice.Root = facility;
                                    this.Requests.Add(new RequestViewModel(request));
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                App.Reload = false;
                // Runs after Reload is reset, whether the load succeeded or threw.
                this.SetAction?.Invoke();
            }
        }
    }
}
