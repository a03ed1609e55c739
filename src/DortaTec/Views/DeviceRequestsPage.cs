/*
 * Shows a device's requests in a list and opens a request page when a row is tapped. CreateControl
 * posts the list's construction to the main thread and binds it to the view model's
 * SortedRequests. RefreshCommand reads requests from the server on a background task, then copies
 * RequestsRoot.Instance.Requests into ViewModel.Requests on the main thread. Tapping a row or
 * calling OpenRequest stores the request in the static lastRequest before pushing a
 * NewRequestPage. OnAppearing may then drop that request from the lists when
 * App.RequestListChanged is set, and it always clears the flag and lastRequest once the list
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.JSONModels;
using DortaTec.Services;
using DortaTec.ViewModels;
using static EvdaVex.GlobalValues.Enumerations;
using Xamarin.Forms.Platform.Android;
using EvdaVex.GlobalValues.DataModel;
using ImageSource = Xamarin.Forms.ImageSource;

namespace DortaTec.Views
{
    public class DeviceRequestsPage : DevicePageBase, ITranslator
    {
        protected static bool syncFlag = false;
        ListView listView;
        /// <summary>
        /// Static, so it is shared by every instance of this page. It holds the request most
        /// recently opened so that OnAppearing can remove it after a change.
        /// </summary>
        static EvdaVex.GlobalValues.JSONModels.Request lastRequest = null;
   
        public DeviceRequestsPage(): base()
        {

        }
        
        public DeviceRequestsPage(DeviceDetailPages parent, string server, string deviceNumber, DeviceType deviceType, string customerName, DevicePageViewModel model) : base(parent, server, deviceNumber, deviceType, customerName, model, false)
        {
            // StartTranslate sets the title only when this context is a DevicePageViewModel with a
            // DeviceDetail.
            BindingContext = ViewModel;
        }

        public override void StartTranslate()
        {
            base.StartTranslate();
            // If the context or DeviceDetail fails this check, the title stays as the base set it.
            // Appending "" turns a missing resource into an empty string.
            if (BindingContext is DevicePageViewModel model && model.DeviceDetail != null)
                Title = ResourceContainer.AppResources["DeviceRequestsPage.Title"] + "";
        }

        public override void RefreshCommand(object sender, EventArgs e)
        {
            // The server read runs off the UI thread, and the list and collection updates are
            // posted back to the main thread. The task is not awaited, so the method returns at
            // once.
            var task = Task.Run(async () =>
            {
                await WebRequesterFactory.DefaultWebRequester.ReadRequests(serverName, deviceNumber);

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Detaching the source first means the list does not follow each Clear and
                        // Add. It is reattached to SortedRequests once the copy is done.
                        listView.ItemsSource = null;

                        ViewModel.Requests.Clear();

                        foreach (var request in RequestsRoot.Instance.Requests)
                            ViewModel.Requests.Add(request);

                        listView.ItemsSource = ViewModel.SortedRequests;

                        // Runs after the copy, so an empty result gets its placeholder row before
                        // the SortedRequests change is raised.
                        FinishDataLoaded();

                        ViewModel.OnPropertyChanged("SortedRequests");
                    }
                    catch (Exception exception)
                    {
                        InfoBox.DefaultBox.ShowMessage(exception);
                    }
                    finally
                    {    
                        // The dialog closes whether the copy succeeded or threw.
                        BaseModel.CloseDialog();
                    }
                });
            });
            _ = task.ConfigureAwait(false);
        }


        public void OpenRequest(EvdaVex.GlobalValues.JSONModels.Device device, INavigation navigation, EvdaVex.GlobalValues.JSONModels.Request request)
        {
            try
            {
                // Refreshes the passed request's Comments from the first request in RequestsRoot
                // with the same Id. For example, a stored request with Id "7" and three comments
                // gives a passed request with Id "7" those three comments.
                foreach (EvdaVex.GlobalValues.JSONModels.Request foundRequest in RequestsRoot.Instance.Requests)                   
                {
                    if (foundRequest.Id == request.Id)
                    {
                        request.Comments = foundRequest.Comments;
                        break;
                    }
                }

                // This is stored before the Id check, so a request without an Id still becomes
                // lastRequest even though no page opens for it.
                DeviceRequestsPage.lastRequest = request;

                if (request != null)
                {
                    if (request.Id == null)
                        return;

                    Key = request.KeyLabelText; 

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            var page = new NewRequestPage(navigation, true, parentPage, device, serverName, deviceNumber, deviceType, customerName, pageModel, request) { ParentPage = parentPage, MainPage = Xamarin.Forms.Application.Current.MainPage };
                            page.SetRequest(request);

                            // Here the page is wrapped in a NavigationPage and pushed without
                            // animation. Exceptions inside this posted block are caught and not
                            // shown.
                            navigation.PushAsync(new NavigationPage(page), false);
                        }
                        catch (Exception)
                        {

                        }
                    });
                }
            }
            catch(Exception exception)
            {
                InfoBox.DefaultBox.ShowMessage(exception);
            }
        }

        /// <summary>
        /// Keeps Requests non-null and non-empty. With zero items, one Request is added with only
        /// RawStateDescription set to the empty-data text, so 0 results become 1 placeholder row.
        /// No Id is assigned here, and both open paths return early when the Id is null.
        /// </summary>
        protected override void FinishDataLoaded() 
        {
            try
            {
                base.FinishDataLoaded();
                if (ViewModel.Requests == null)
                    ViewModel.Requests = new ObservableCollection<EvdaVex.GlobalValues.JSONModels.Request>();
                if (ViewModel.Requests.Count == 0)
                {
                    EvdaVex.GlobalValues.JSONModels.Request request = new EvdaVex.GlobalValues.JSONModels.Request();
                    request.RawStateDescription = ResourceContainer.AppResources["List.EmptyData"] + "";
                    ViewModel.Requests.Add(request);
                }
            }
            catch(Exception exception)
            {
                InfoBox.DefaultBox.ShowMessage(exception);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is built by a posted call of CreateControl and may not exist yet.
            if (listView == null)
            {
                return;
            }
            // The removal needs ItemsSource to be a List of requests. For any other collection
            // type the cast gives null, and only the flag and lastRequest are reset below.
            if (listView.ItemsSource != null)
            {
                List<EvdaVex.GlobalValues.JSONModels.Request> selectedList;

                selectedList = listView.ItemsSource as List<EvdaVex.GlobalValues.JSONModels.Request>;

                if (selectedList != null && App.RequestListChanged && lastRequest!=null)
                { 
                    // The request is removed from all three places it may be held: the view model
                    // list, the device detail and the bound list.
                    ViewModel.Requests.Remove(lastRequest);
                    ViewModel.DeviceDetail.Requests.Remove(lastRequest);
                    selectedList.Remove(lastRequest);
                }
            }

            // Cleared so that a later appearance does not remove anything again until a new change
            // is flagged.
            App.RequestListChanged = false;
            lastRequest = null;
            // Rebinding and raising the change makes the list show the current SortedRequests.
            listView.ItemsSource = ViewModel.SortedRequests;
            ViewModel.RaiseOnPropertyChanged();
        }
    
        protected override void CreateControl(int index)
        {
            // The index argument is not used, and the base always receives 3. The list is built in
            // a posted call, so listView stays null until that call runs.
            base.CreateControl(3);

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                listView = new ListView
                {
                    Style = StyleContainer.ZenvarelListView,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                listView.AutomationId = "listView";
                listView.IsVisible = true;
                listView.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
                listView.ItemTemplate = new DataTemplate(typeof(CustomRequestCell));
                listView.SeparatorColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]; ;
                listView.SeparatorVisibility = SeparatorVisibility.Default;
                listView.HasUnevenRows = true;
                listView.SelectionMode = ListViewSelectionMode.Single;
                listView.IsGroupingEnabled = false;
                listView.BindingContext = ViewModel;
                listView.ItemsSource = ViewModel.SortedRequests;
                // The direct assignment above fills the list at once. This binding keeps it
                // following SortedRequests whenever the view model raises a change for that
                // property.
                listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "SortedRequests");
                StackLayout stackLayout = new StackLayout();
                stackLayout.Margin = new Thickness(0, 2, 0, 0);
                stackLayout.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
                stackLayout.Orientation = StackOrientation.Vertical;
                stackLayout.HorizontalOptions = LayoutOptions.Fill;
                stackLayout.VerticalOptions = LayoutOptions.Fill;
                stackLayout.Children.Add(listView);

                DetailStack = stackLayout;
                listView.ItemTapped += RequestCellClicked;
                AddContentStack(DetailStack);
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The height is the screen height minus 115; a screen height of 800 gives 685. It is
            // skipped until the posted CreateControl call has created the list.
            if (listView != null)
                listView.HeightRequest = App.ScreenHeight - 115;
        }
     
        void RequestCellClicked(object sender, ItemTappedEventArgs e)
        {
            EvdaVex.GlobalValues.JSONModels.Request tappedRequest;
            try
            {
                // Clearing the selection leaves no row highlighted after the tap.
                listView.SelectedItem = null;
                var item = e.Item;
                tappedRequest = item as EvdaVex.GlobalValues.JSONModels.Request;
                if (tappedRequest != null)
                {
                    // Rows without an Id, such as the empty-data placeholder, do not open.
                    if (tappedRequest.Id == null)
                        return;

                    lastRequest = tappedRequest;

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        // Key becomes the sender's string form, here the tapped ListView.
                        Key = sender + "";

                        try
                        {
                            NewRequestPage requestPage = new NewRequestPage(Navigation, true, parentPage, ViewModel.DeviceDetail, serverName, deviceNumber, deviceType, customerName, pageModel, tappedRequest) { ParentPage = parentPage, MainPage = Xamarin.Forms.Application.Current.MainPage };
                            // Unlike OpenRequest, the page is pushed directly with the default
                            // animation and is not wrapped in a NavigationPage.
                            Navigation.PushAsync(requestPage);
                        }
                        catch (Exception exception)
                        {
                            InfoBox.DefaultBox.ShowMessage(exception);
                        }
                    });
                }
            }
            catch (Exception exception)
            {
                InfoBox.DefaultBox.ShowMessage(exception);
            }
        }
    }
}
