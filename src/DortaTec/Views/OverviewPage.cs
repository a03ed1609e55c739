/*
 * Shows the grouped overview list and turns taps into device navigation. Each time the viewmodel's
 * ReadFinished fires, the list is rebound and PageLoaded is raised. Cell click events are handled
 * only while the page is visible and carry a "key|server" string. A machine tap opens that device
 * directly. A badge tap fills the base model's choice dialog, and the label chosen there comes
 * back through CustomFunction. Both paths end in OpenDevice, which shows a busy state around the
 * async lookup and pushes DeviceDetailPages on the main thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DortaTec.Controls;
using DortaTec.GlobalResources;
using DortaTec.TorleLixBase;
using DortaTec.ViewModels;
using EvdaVex.GlobalValues.DataModel;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace DortaTec.Views
{
    /// <summary>
    /// The first page after login: the facilities (boxes) grouped by customer and server, with
    /// their machines. A tap on a machine opens its device pages; a tap on the sub-device badge
    /// offers the sub-devices.
    /// </summary>
    public class OverviewPage : TorleLixBase, ITranslator
    {
        private readonly OverviewViewModelCollection viewModel;
        private readonly GridView gridView;
        /// <summary>
        /// Server name of the machine whose sub-device dialog is open. OverviewChildClicked sets it
        /// before showing the dialog, and CustomFunction passes it to OpenDevice.
        /// </summary>
        private string choiceGroupId;

        public OverviewPage() : base(new OverviewViewModelCollection())
        {
            Title = ResourceContainer.AppResources["Menu.Overview.Text"].ToString();
            Translator.Instance.RegisterPageForTranslate(this);

            // The cast relies on BaseModel being the OverviewViewModelCollection given to the base
            // constructor; any other type would throw here.
            viewModel = (OverviewViewModelCollection)BaseModel;
            viewModel.ReadFinished += ViewModelReadFinished;

            gridView = new GridView
            {
                Style = StyleContainer.ZenvarelGridView,
                IsGroupingEnabled = true,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                GroupHeaderTemplate = new DataTemplate(typeof(GroupCustomOverviewCell)),
                ItemTemplate = new DataTemplate(typeof(CustomOverviewCell)),
                BindingContext = viewModel
            };
            // TwoWay, so the pull gesture sets IsRefreshing in the viewmodel and the viewmodel can
            // end the spinner.
            gridView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing", BindingMode.TwoWay));
            gridView.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshCommand"));

            // Inserted at index 0 so the grid lies beneath any overlays already in the layout. If
            // Content is not an AbsoluteLayout, the grid is never added.
            if (Content is AbsoluteLayout absoluteLayout)
            {
                // Bounds 0,0,1,1 with the All flags are proportional, so the grid fills the whole
                // layout.
                AbsoluteLayout.SetLayoutBounds(gridView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(gridView, AbsoluteLayoutFlags.All);
                absoluteLayout.Children.Insert(0, gridView);
            }

            StartTranslate();
        }

        /// <summary>
        /// Raised when the first load of an overview has finished, with data or without.
        /// </summary>
        public static event EventHandler PageLoaded;

        public void SetData()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing to null first makes the list rebuild even when DataStore is the same
                // collection instance as before.
                gridView.ItemsSource = null;
                gridView.ItemsSource = viewModel.DataStore;
            });
        }

        public async Task ReadData()
        {
            // Set before the await so the spinner shows at once; this method never clears it.
            viewModel.IsRefreshing = true;
            await viewModel.ReadData();
        }

        public override void StartTranslate()
        {
            base.StartTranslate();
            // The title is set through the main thread, so translation can be started from any
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Title = ResourceContainer.AppResources["Menu.Overview.Text"].ToString();
            });
        }

        public override void RefreshClicked(object sender, EventArgs e)
        {
            // The task is not awaited, so the click handler returns at once.
            ReadData().ConfigureAwait(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The cell events are static, so the page subscribes only while shown and unsubscribes
            // in OnDisappearing. Otherwise a hidden page would still react to taps.
            CustomOverviewCell.ItemClicked += OverviewItemClicked;
            CustomOverviewCell.ChildClicked += OverviewChildClicked;
        }

        protected override void OnDisappearing()
        {
            CustomOverviewCell.ItemClicked -= OverviewItemClicked;
            CustomOverviewCell.ChildClicked -= OverviewChildClicked;
            base.OnDisappearing();
        }

        /// <summary>
        /// The chosen row of the sub-device dialog opens that device.
        /// </summary>
        protected override void CustomFunction(object data)
        {
            // The tapped label's text is matched against the four dialog texts to find its row.
            // For example, the label showing DialogText2 gives index 1, which is ChoiceList[1]. A
            // text matching none, such as the caption, gives -1 and does nothing. If two texts are
            // equal, the first one wins.
            if (data is Label label && BaseModel.ChoiceList != null)
            {
                string[] texts = { BaseModel.DialogText1, BaseModel.DialogText2, BaseModel.DialogText3, BaseModel.DialogText4 };
                int index = Array.IndexOf(texts, label.Text);
                // Checked against Count because ChoiceList may hold fewer than four entries.
                if (index >= 0 && index < BaseModel.ChoiceList.Count)
                {
                    OpenDevice(BaseModel.ChoiceList[index].InternalKey, choiceGroupId).ConfigureAwait(false);
                }
            }
        }

        private void ViewModelReadFinished(object sender, EventArgs e)
        {
            SetData();
            // The rebind is only queued to the main thread, so PageLoaded handlers can run before
            // the list is rebound.
            PageLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void OverviewItemClicked(object sender, EventArgs e)
        {
            // The sender is "machineKey|serverName"; for example, "M7|SrvA" opens M7 on SrvA. A
            // sender without '|' makes key[1] throw IndexOutOfRangeException.
            string[] key = ((string)sender).Split('|');
            OpenDevice(key[0], key[1]).ConfigureAwait(false);
        }

        private void OverviewChildClicked(object sender, EventArgs e)
        {
            string[] key = ((string)sender).Split('|');
            // Searches only the facilities of the given server. If Facilities is null, the whole
            // chain yields null, and among duplicate keys the first one wins.
            var machine = FacilitiesRoot.Instance.Facilities?
                .Where(f => f.ServerName == key[1])
                .SelectMany(f => f.MachineList)
                .FirstOrDefault(m => m.InternalKey == key[0]);
            // Only a machine with sub-devices opens the dialog; otherwise the tap does nothing.
            if (machine != null && machine.DeviceList.Count > 0)
            {
                choiceGroupId = key[1];
                BaseModel.ShowChoiceDialog(new ChoiceEventArgs(machine.DeviceList));
            }
        }

        private async Task OpenDevice(string deviceId, string serverName)
        {
            // The busy overlay is set before the lookup and cleared in finally, even on an
            // exception or when no device is found.
            BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.LoadDetail"].ToString(), 30);
            try
            {
                // With ConfigureAwait(false) the rest may run off the UI thread. That is why
                // navigation and clearing the busy state are sent back through
                // BeginInvokeOnMainThread.
                var device = await FacilitiesRoot.Instance.GetSelectedDevice(deviceId, serverName).ConfigureAwait(false);
                // A null device ends quietly, with no navigation and no message.
                if (device != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new DeviceDetailPages(device));
                    });
                }
            }
            catch (Exception ex)
            {
                Services.InfoBox.DefaultBox.ShowMessage(ex);
            }
            finally
            {
                // Queued after the push lambda, so the main thread starts navigation before it
                // clears the busy state.
                Device.BeginInvokeOnMainThread(() => BaseModel.SetBusyState(this, false));
            }
        }
    }
}
