/*
 * Shows the requests of a RequestViewModelCollection in a pull-to-refresh ListView and opens a
 * request's details when a row is tapped or selected. After loading, the view model is given
 * SetData to call; SetData drops the request named by App.RemovedRequestID, rebinds the list, puts
 * the ListView first in the AbsoluteLayout content and resets the row colors. When the page
 * appears with App.RequestListChanged set, a two-second timer fires once, reloads the data and
 * calls SetData on the main thread. GetRequest uses the static InTapped flag to block overlapping
 * opens, checks the contract and compliance state, loads the device and passes the request to the
 * third page of a DeviceDetailPages. Leaving the page unsubscribes its handlers and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using DortaTec.ViewModels;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues.JSONModels;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
namespace DortaTec.Views
{
    public class AllRequestsPage : TorleLixBase, GlobalResources.ITranslator, IDisposable
    {
        /// <summary>
        /// Shared by all instances and set while GetRequest runs, so a second tap or selection
        /// during loading returns at once.
        /// </summary>
        public static bool InTapped;
        /// <summary>
        /// Started only from OnAppearing, and the elapsed handler stops it, so each start gives one
        /// reload.
        /// </summary>
        private readonly System.Timers.Timer refreshTimer = new System.Timers.Timer();
        private readonly DortaTec.ViewModels.RequestViewModelCollection viewModel;
        /// <summary>
        /// Created by GetRequest and kept so that Dispose(bool) can dispose it.
        /// </summary>
        private DeviceDetailPages tempPage;
        /// <summary>
        /// Set by the first Dispose(bool) call, which makes every later call return at once.
        /// </summary>
        private bool disposed = false;
        private ListView listView;

        public AllRequestsPage() : base(new DortaTec.ViewModels.RequestViewModelCollection())
        {
            this.Title = GlobalResources.ResourceContainer.AppResources["AllRequestsPage.Title"].ToString();
            GlobalResources.Translator.Instance.RegisterPageForTranslate(this);

            // The base constructor exposes the collection as BaseModel; it is cast back to reach
            // Requests, ReadData and SetAction.
            this.viewModel = (ViewModels.RequestViewModelCollection)this.BaseModel;

            this.viewModel.SetAction = this.SetData;
            // The ListView has to exist before CreateControl configures and binds it.
            this.listView = new ListView { Style = GlobalResources.StyleContainer.ZenvarelRequestsListView };

            this.CreateControl();
            this.StartTranslate();
            // Shows the refresh indicator until SetListViewData clears it after the first data
            // arrives.
            this.listView.IsRefreshing = true;
            this.refreshTimer.Elapsed += this.RefreshTimerElapsed;
            // 2000 ms, so the reload starts two seconds after an appearance that started the
            // timer.
            this.refreshTimer.Interval = 2000;
        }

        public async Task ReadData()
        {
            // The flag is bound two-way to the list's IsRefreshing, so the spinner follows the
            // load.
            this.viewModel.IsRefreshing = true;
            await this.viewModel.ReadData();
            this.viewModel.IsRefreshing = false;
        }

        public override void StartTranslate()
        {
            base.StartTranslate();

            Device.BeginInvokeOnMainThread(() =>
            {
                // The title and background are read from AppResources again, so a language change
                // replaces the title set in the constructor.
                this.Title = GlobalResources.ResourceContainer.AppResources["AllRequestsPage.Title"].ToString();
                this.BackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELWhite"];
            });
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void SetData()
        {
            // All of the work touches the list and the layout, so it is posted to the main thread;
            // the timer path also calls this method.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!string.IsNullOrEmpty(App.RemovedRequestID))
                {
                    RequestViewModel removedRequest = null;
                    // The search stops at the first match, so only one request is removed; a row
                    // with null RequestData never matches because ?. yields null.
                    foreach (RequestViewModel current in this.viewModel.Requests)
                    {
                        if (current.RequestData?.Id == App.RemovedRequestID)
                        {
                            removedRequest = current;
                            break;
                        }
                    }

                    if (removedRequest != null)
                    {
                        this.viewModel.Requests.Remove(removedRequest);
                    }
                }

                // The list is refilled in place, so the source is detached first to make the list
                // view build its rows again.
                this.listView.ItemsSource = null;
                this.listView.ItemsSource = this.viewModel.Requests;

                // Unless the content is an AbsoluteLayout, the list is only rebound and recolored.
                if (this.Content is AbsoluteLayout absoluteLayout)
                {
                    // The existing ListView is removed only when the layout holds more than two
                    // children; with two or fewer, nothing is removed before the insert.
                    if (absoluteLayout.Children.Count > 2)
                    {
                        foreach (View view in absoluteLayout.Children)
                        {
                            if (view is ListView listView)
                            {
                                absoluteLayout.Children.Remove(listView);
                                // Stopping right after Remove ends the foreach before it moves on
                                // through the changed collection, which would throw.
                                break;
                            }
                        }
                    }

                    // Index 0 draws the list beneath any other children of the layout.
                    absoluteLayout.Children.Insert(0, this.listView);
                }

                this.SetListViewData();
            });
        }

        protected View CreateControl()
        {
            // Each row is built from CustomRequestListCell.
            this.listView.ItemTemplate = new DataTemplate(typeof(CustomRequestListCell));
            this.listView.SeparatorColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELBlack"];
            this.listView.SeparatorVisibility = SeparatorVisibility.None;
            this.listView.IsPullToRefreshEnabled = true;
            this.listView.BackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELWhite"];
            this.listView.Margin = new Thickness(0, 2, 0, 0);
            this.listView.BackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELWhite"];

            // The bindings below resolve against the view model: SelectedItem, IsRefreshing and
            // RefreshCommand.
            this.listView.BindingContext = this.viewModel;
            this.listView.ItemsSource = this.viewModel.Requests;

            this.listView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem"));
            // TwoWay carries the pull gesture's true to the view model, and the view model's false
            // back to the list to hide the spinner.
            this.listView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing", BindingMode.TwoWay));
            this.listView.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshCommand"));

            return this.listView;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (this.listView != null)
            {
                // The list is resized to the page content each time the page receives a new size.
                this.listView.HeightRequest = this.Content.Height;
                this.listView.WidthRequest = this.Content.Width;
            }
        }

        protected override void OnAppearing()
        {
            DependencyService.Get<Interfaces.IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();
            // The handlers are attached on every appearance and removed in OnDisappearing, so they
            // are never attached twice.
            this.listView.ItemSelected += this.ListViewItemSelected;
            this.listView.ItemTapped += this.RequestItemTapped;

            // The flag is cleared before the timer starts, so one change gives one delayed reload.
            if (App.RequestListChanged)
            {
                App.RequestListChanged = false;
                this.refreshTimer.Start();
            }
        }

        protected void Refresh()
        {
            // Runs the view model's refresh command with false as its parameter.
            this.viewModel.RefreshCommand.Execute(false);
        }

        public override async void RefreshClicked(object sender, EventArgs e)
        {
            // The busy text is shown on the main page's model with a wait time of 30; it is
            // cleared afterwards whether the load succeeded or an error was shown.
            App.MainBasePage.BaseModel.SetBusyState(this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.LoadDetail"].ToString(), 30);
            try
            {
                await this.viewModel.ReadData();
            }
            catch (Exception ex)
            {
                Services.InfoBox.DefaultBox.ShowMessage(ex);
            }

            App.MainBasePage.BaseModel.SetBusyState(this, false);
        }

        protected override void OnDisappearing()
        {
            this.listView.ItemSelected -= this.ListViewItemSelected;
            this.listView.ItemTapped -= this.RequestItemTapped;
            base.OnDisappearing();
            // Disposing on each disappearance sets the disposed flag, so later Dispose calls do
            // nothing.
            this.Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing) // Alles was hier drin steht, wird nur beim ersten Mal ausgeführt
            {
                this.listView.ItemSelected -= this.ListViewItemSelected;
                this.listView.ItemTapped -= this.RequestItemTapped;
                // tempPage stays null unless a request has been opened.
                this.tempPage?.Dispose();
            }

            this.disposed = true;
        }

        private void RefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first turns the repeating timer into a one-shot.
            this.refreshTimer.Stop();

            // Elapsed is raised off the UI thread, so the reload and list updates are sent to the
            // main thread.
            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    this.listView.IsRefreshing = true;
                    // The reload is awaited before SetData, so the list is rebuilt from the new
                    // requests.
                    await this.ReadData();
                    this.SetData();
                    this.listView.IsRefreshing = false;
                });
            });
        }

        private void SetListViewData()
        {
            this.listView.ItemsSource = this.viewModel.Requests;

            if (this.listView.ItemsSource != null)
            {
                // Every row goes back to white, which clears the highlight set by
                // SetItemBackground.
                foreach (object item in this.listView.ItemsSource)
                {
                    if (item is RequestViewModel requestModel)
                    {
                        requestModel.LineBackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELWhite"];
                    }
                }
            }

            // Raises a change for Requests, so bindings to the collection update even though the
            // same instance is assigned.
            this.viewModel.OnPropertyChanged("Requests");
            this.BaseModel.SetBusyState(this, false);

            this.viewModel.IsRefreshing = false;
            this.listView.IsRefreshing = false;
        }

        /// <summary>
        /// Only the row whose RequestIdentifier equals the selected one turns light green; every
        /// other row turns white.
        /// </summary>
        private void SetItemBackground(RequestViewModel rm)
        {
            foreach (object item in this.listView.ItemsSource)
            {
                if (item is RequestViewModel requestModel)
                {
                    if (rm.RequestIdentifier.Equals(requestModel.RequestIdentifier))
                    {
                        requestModel.LineBackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELLightGreen"];
                    }
                    else
                    {
                        requestModel.LineBackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELWhite"];
                    }
                }
            }
        }

        /// <summary>
        /// Tap and selection both call GetRequest; when both fire for one touch, the InTapped guard
        /// makes the later call return while the first one runs.
        /// </summary>
        private async void RequestItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is RequestViewModel rm)
            {
                await this.GetRequest(rm.RequestData).ConfigureAwait(false);
            }
        }

        private async void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is RequestViewModel rm)
            {
                this.SetItemBackground(rm);
                await this.GetRequest(rm.RequestData).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens the detail for one request, and only when its device has a contract and the
        /// compliance state AllReleases. After the first ConfigureAwait(false), the code runs off
        /// the main thread, so UI updates go through the private SetBusyState or
        /// BeginInvokeOnMainThread.
        /// </summary>
        private async Task GetRequest(Request request)
        {
            if (InTapped)
            {
                return;
            }

            try
            {
                InTapped = true;

                await Task.Run(() =>
                {
                    this.BaseModel.SetBusyState(this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.LoadDetail"].ToString(), 30);
                }).ConfigureAwait(false);

                if (!request.ParentDevice.HasContract)
                {
                    // The message is shown as busy text with a wait time of 5 and nothing opens;
                    // the finally block still clears InTapped.
                    this.SetBusyState(true, GlobalResources.ResourceContainer.AppResources["ActivityText.NoContract"].ToString(), 5);
                    return;
                }

                // Only AllReleases lets the request open; any other compliance state shows a
                // message instead.
                if (request.ParentDevice.ComplianceState != ComplianceState.AllReleases)
                {
                    this.SetBusyState(true, GlobalResources.ResourceContainer.AppResources["ActivityText.NotAllCompliance"].ToString(), 5);
                    return;
                }

                System.Threading.Tasks.Task<EvdaVex.GlobalValues.JSONModels.Device> deviceTask = FacilitiesRoot.Instance.GetSelectedDevice(request.ParentDevice.InternalKey, request.ParentDevice.Root.InternalKey);
                // Wait blocks the worker thread until the device arrives; a failure in the task
                // comes out here as an exception and goes to the catch block.
                deviceTask.Wait();
                EvdaVex.GlobalValues.JSONModels.Device device = deviceTask.Result;

                if (device == null)
                {
                    this.SetBusyState(false, string.Empty);
                    return;
                }

                // A device whose BaseID differs from the request's device key is ignored, and the
                // busy state is cleared.
                if (device == null || request.ParentDevice.InternalKey != device.BaseID)
                {
                    this.SetBusyState(false, string.Empty);
                    return;
                }

                // The device's alarms and requests go into the shared roots before the detail page
                // is built from them.
                AlarmsRoot.Instance.Alarms = device.Alarms;
                RequestsRoot.Instance.Requests = device.Requests;

                // Only machines and robots open a detail page; for any other device type, the busy
                // state is just cleared.
                if (device.DeviceType == DeviceType.Machine || device.DeviceType == DeviceType.Robot)
                {
                    await WebRequesterFactory.DefaultWebRequester.ReadAlarms(device.Servername, device.BaseID, true);

                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The third child page is used as a DeviceRequestsPage: it is
                            // refreshed first, then asked to open the request on this page's
                            // navigation stack.
                            this.tempPage = new DeviceDetailPages(device);
                            ((DeviceRequestsPage)this.tempPage.Children[2])
                                .RefreshCommand(this, EventArgs.Empty);
                            ((DeviceRequestsPage)this.tempPage.Children[2])
                                .OpenRequest(device, this.Navigation, request);
                        });
                    }).ConfigureAwait(false);
                }

                this.BaseModel.SetBusyState(this, false);
            }
            catch (Exception ex)
            {
                Services.InfoBox.DefaultBox.ShowMessage(ex);
                this.BaseModel.SetBusyState(this, false);
            }
            finally
            {
                // Runs on every path, early returns included; the page creation posted to the main
                // thread may still be pending at this point.
                InTapped = false;
            }
        }

        /// <summary>
        /// Posts BaseModel.SetBusyState to the main thread; waitTime defaults to 0.
        /// </summary>
        private void SetBusyState(bool isBusy, string text, int waitTime = 0)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.BaseModel.SetBusyState(this, isBusy, text, waitTime);
            });
        }
    }
}
