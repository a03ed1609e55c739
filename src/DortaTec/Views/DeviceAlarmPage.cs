/*
 * Shows a device's alarms in a list. Each time the page appears it starts a refresh. A background
 * task asks the default web requester to read the alarms for the page's server and device. The
 * main thread then copies the shared AlarmsRoot result into the device detail and into the view
 * model's Alarms collection, which the list view built in CreateControl is bound to.
 * FinishDataLoaded rebuilds that collection last and adds a placeholder row when there are no
 * alarms.
 */
using DortaTec.GlobalResources;
using DortaTec.Interfaces;
using DortaTec.Services;
using System.Collections.Generic;
using Xamarin.Forms;

using DortaTec.ViewModels;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues.JSONModels;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;

using Label = Xamarin.Forms.Label;
using Grid = Xamarin.Forms.Grid;
using Color = Xamarin.Forms.Color;
using Device = Xamarin.Forms.Device;
using DortaTec.Controls;
using System;

using System.Collections.ObjectModel;
using System.Threading.Tasks;
using View = Xamarin.Forms.View;

namespace DortaTec.Views
{
    public class DeviceAlarmPage : DevicePageBase, ITranslator
    {
        #region Variables

        /// <summary>
        /// Created in CreateControl, which has to run before a refresh's main-thread callback uses
        /// it for BeginRefresh and EndRefresh.
        /// </summary>
        private ListView listView;

        #endregion Variables

        #region Constructors

        public DeviceAlarmPage() : base()
        {
        }

        public DeviceAlarmPage(DeviceDetailPages parent, string server, string deviceNumber, DeviceType deviceType, string customerName, DevicePageViewModel model) : base(parent, server, deviceNumber, deviceType, customerName, model, false)
        {
            // The alarm page hides the icon frame set up by the base page, when there is one.
            if (this.IconFrame != null)
                this.IconFrame.IsVisible = false;
        }

        #endregion Constructors

        #region Events

        #endregion Events

        #region Methods

        #region TranslateControls

        public override void StartTranslate()
        {
            base.StartTranslate();
            // The title is set only when the binding context is a DevicePageViewModel that already
            // has a device detail. Otherwise it keeps whatever the base translation gave it.
            DevicePageViewModel devicePageViewModel = this.BindingContext as DevicePageViewModel;
            if (devicePageViewModel != null && devicePageViewModel.DeviceDetail != null)
            {
                Title = ResourceContainer.AppResources["DeviceAlarmPage.Title"].ToString();
            }
        }

        #endregion TranslateControls

        #region OnRefreshCommand

        public override void RefreshCommand(object sender, EventArgs e)
        {
            // The web read runs off the UI thread. Every change to the bound collections is
            // marshalled back with BeginInvokeOnMainThread.
            Task.Run(async delegate
            {
                await WebRequesterFactory.DefaultWebRequester.ReadAlarms(serverName, deviceNumber, true);
                Device.BeginInvokeOnMainThread(delegate
                {
                    try
                    {
                        listView.BeginRefresh();
                        // Either way DeviceDetail.Alarms ends up cleared, and it is refilled only
                        // when the shared AlarmsRoot holds a list.
                        if (AlarmsRoot.Instance.Alarms != null)
                        {
                            ViewModel.DeviceDetail.Alarms.Clear();
                            if (AlarmsRoot.Instance.Alarms != null)
                                ViewModel.DeviceDetail.Alarms.AddRange(AlarmsRoot.Instance.Alarms);
                        }
                        else
                        {
                            ViewModel.DeviceDetail.Alarms.Clear();
                        }

                        // Order matters here. Alarms is first rebuilt from DeviceDetail.Alarms and
                        // then reconciled. After that, FinishDataLoaded clears it and refills it
                        // straight from AlarmsRoot, so its contents are what the list finally
                        // shows.
                        ViewModel.Alarms.Clear();
                        foreach (var alarm in ViewModel.DeviceDetail.Alarms)
                        {
                            ViewModel.Alarms.Add(alarm);
                        }
                        CheckListEntries();
                        FinishDataLoaded();
                    }
                    catch (System.Exception ex)
                    {
                        // Only exceptions thrown inside this main-thread block reach the message
                        // box.
                        InfoBox.DefaultBox.ShowMessage(ex);
                    }
                    finally
                    {
                        // Runs on success or failure, so the list's refresh indicator stops and
                        // the dialog is closed.
                        listView.EndRefresh();
                        BaseModel.CloseDialog();
                    }
                });
            });
        }

        /// <summary>
        /// Makes ViewModel.Alarms hold the same Ids as DeviceDetail.Alarms while keeping the
        /// entries that are already there. Example: Alarms with Ids {A, B} and DeviceDetail with
        /// {B, C} first becomes {B}, then {B, C}.
        /// </summary>
        protected void CheckListEntries()
        {
            for (int i = 0; i < ViewModel.Alarms.Count; i++)
            {
                var listModel = ViewModel.Alarms[i];
                bool isContained = false;

                foreach (var item in ViewModel.DeviceDetail.Alarms)
                {
                    if (listModel.Id == item.Id)
                    {
                        isContained = true;
                        break;
                    }
                }
                if (!isContained)
                {
                    ViewModel.Alarms.Remove(listModel);
                    // After a removal the next item shifts into slot i, so stepping back stops it
                    // from being skipped.
                    i--;
                }
            }

            foreach (var item in ViewModel.DeviceDetail.Alarms)
            {
                // Here the flag stays true when no matching Id is found, and only such items are
                // appended, at the end.
                bool isContained = true;
                foreach (var listModel in ViewModel.Alarms)
                {
                    if (item.Id == listModel.Id)
                    {
                        isContained = false;
                        break;
                    }
                }
                if (isContained)
                {
                    ViewModel.Alarms.Add(item);
                }
            }
        }

        #endregion OnRefreshCommand

        #region FinishDataLoaded

        protected override void FinishDataLoaded()
        {
            // Creates the collection if it is missing, so the clear and add steps below always
            // have a target.
            if (ViewModel.Alarms == null)
            {
                ViewModel.Alarms = new ObservableCollection<EvdaVex.GlobalValues.JSONModels.Alarm>();
            }

            ViewModel.Alarms.Clear();
            if (AlarmsRoot.Instance.Alarms != null)
            {
                foreach (var alarm in AlarmsRoot.Instance.Alarms)
                {
                    ViewModel.Alarms.Add(alarm);
                }
            }
            // With no alarms, one placeholder row with Id "Empty" and the translated empty-list
            // text is added, so the list is never blank.
            if (ViewModel.Alarms.Count == 0)
            {
                EvdaVex.GlobalValues.JSONModels.Alarm alarm = new EvdaVex.GlobalValues.JSONModels.Alarm
                {
                    Data = ResourceContainer.AppResources["List.EmptyData"].ToString(),
                    Id = "Empty",
                    AlarmIcon = string.Empty,
                };
                ViewModel.Alarms.Add(alarm);
            }
        }

        #endregion FinishDataLoaded

        #region OnAppearing

        protected override void OnAppearing()
        {
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();
            // A fresh read is started every time the page comes into view, not just the first
            // time.
            RefreshCommand(this, EventArgs.Empty);
            ViewModel.RaiseOnPropertyChanged();
        }

        #endregion OnAppearing

        #region OnDisappearing

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #endregion OnDisappearing

        #region Content

        protected override void CreateControl(int index)
        {
            // The index argument passed in is ignored, and the base always receives 2.
            base.CreateControl(index: 2);
            listView = new ListView
            {
                Style = StyleContainer.ZenvarelListView,
                Margin = new Thickness(0, 0, 0, 0)
            };

            listView.IsVisible = true;
            listView.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
            listView.ItemTemplate = new DataTemplate(typeof(CustomAlarmCell));
            listView.SeparatorColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.HasUnevenRows = true;
            listView.IsGroupingEnabled = false;
            listView.SelectionMode = ListViewSelectionMode.None;
            listView.BindingContext = ViewModel;
            // ItemsSource is filled at once from the current collection. The binding to the view
            // model's Alarms path then keeps the source following that property.
            listView.ItemsSource = ViewModel.Alarms;
            listView.SetBinding(ListView.ItemsSourceProperty, "Alarms");

            var contentPart = new StackLayout
            {
                Margin = new Thickness(0, 2, 0, 0),
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"],
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentPart.Children.Add(listView);
            DetailStack = contentPart;

            // The width is kept 3 units under the screen width. OnSizeAllocated applies the same
            // rule again on each layout pass.
            DetailStack.WidthRequest = App.ScreenWidth - 3;
            AddContentStack(DetailStack);
        }

        #endregion Content

        #region OnSizeAllocated

        protected override void OnSizeAllocated(double width, double height)
        {
            if (DetailStack != null)
            {
                DetailStack.WidthRequest = App.ScreenWidth - 3;
            }
            base.OnSizeAllocated(width, height);
        }

        #endregion OnSizeAllocated

        #region OnTapped

        private void ListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection right away keeps rows from staying highlighted, and the
            // shared line color is reset to white.
            listView.SelectedItem = null;
            BaseModel.LineBackgroundColor = Color.White;
        }

        private void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Same reset as for a tap, for when the selection changes.
            listView.SelectedItem = null;
            BaseModel.LineBackgroundColor = Color.White;
        }
        #endregion OnTapped
    }

    #endregion Methods
}
