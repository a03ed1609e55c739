/*
 * Base page for a device detail view that sits inside a carousel. The constructor stores the
 * device identity and view model, copies the global alarm count into the model, then calls
 * InitDevicePageBase. That method queues OnDataLoaded on the main thread, where FinishDataLoaded
 * refills the Alarms and Requests collections, the DataLoaded event is raised, and on the first
 * pass CreateControl(0) builds the content stack. Derived pages add views and gesture recognizers
 * to that stack, and they override the refresh, translation and dispose hooks.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using DortaTec.ViewModels;
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues.JSONModels;
using DortaTec.Interfaces;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;

namespace DortaTec.Views
{
    public abstract class DevicePageBase : ActivityScreenBase, ITranslator, IDisposable
    {
        protected DeviceDetailPages parentPage;
        protected string serverName;
        protected string deviceNumber;
        protected DeviceType deviceType;
        protected string customerName;
        protected DevicePageViewModel pageModel;
        protected NewRequestViewModel requestModel;
        protected bool readOnlyPage;
        /// <summary>
        /// Only CreateControl assigns this, and only when the page Content is an AbsoluteLayout.
        /// Until the queued load has run it stays null, and AddContentStack, RemoveContentStack and
        /// ManipulateGestureRecognizers dereference it.
        /// </summary>
        protected StackLayout content;
        public event EventHandler DataLoaded;
        private bool disposed = false;
        /// <summary>
        /// Makes CreateControl run just once, even if OnDataLoaded is queued again later.
        /// </summary>
        private bool hasLoaded = false;

        public abstract void RefreshCommand(object sender, EventArgs e);

        public DevicePageBase()
        {
        }

        /// <summary>
        /// ViewModel is assigned before InitDevicePageBase because the queued FinishDataLoaded
        /// reads it.
        /// </summary>
        public DevicePageBase(DeviceDetailPages parent, string server, string deviceId, DeviceType type, string customer, DevicePageViewModel model, bool isreadOnly = false) : base(model)
        {
            this.readOnlyPage = isreadOnly;
            this.parentPage = parent;
            Translator.Instance.RegisterPageForTranslate(this);
            this.serverName = server;
            this.deviceNumber = deviceId;
            this.deviceType = type;
            this.customerName = customer;
            this.pageModel = ViewModel = model;
            // If the model does not flag alarms yet but the global list holds some, the model
            // takes the count. For example, 3 global alarms give HasAlarms true and AlarmCounter
            // 3, and then a change notification is raised so bindings update.
            if ((model.HasAlarms == false) && (AlarmsRoot.Instance.Alarms.Count > 0))
            {
                model.HasAlarms = true;
                model.AlarmCounter = AlarmsRoot.Instance.Alarms.Count;
                model.RaiseOnPropertyChanged();
            }
            // requestModel stays null unless the model is a NewRequestViewModel.
            if (model is NewRequestViewModel newRequest)
            {
                this.requestModel = newRequest;
            }
            InitDevicePageBase();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
        }

        public DevicePageViewModel ViewModel { get; set; }

        public Frame IconFrame { get; private set; }

        public string Key { get; set; }

        public View BaseContent => content;

        protected StackLayout DetailStack { get; set; }

        /// <summary>
        /// Each recognizer is added to or removed from the stack and from each child present at
        /// call time. Children added afterwards do not receive it.
        /// </summary>
        public void ManipulateGestureRecognizers(List<GestureRecognizer> list, bool remove = false)
        {
            foreach (var item in list)
            {
                if (remove)
                {
                    content.GestureRecognizers.Remove(item);
                }
                else
                {
                    content.GestureRecognizers.Add(item);
                }
                foreach (var view in content.Children)
                {
                    if (remove)
                    {
                        view.GestureRecognizers.Remove(item);
                    }
                    else
                    {
                        view.GestureRecognizers.Add(item);
                    }
                }
            }
        }

        public void AddContentStack(View view)
        {
            if (view != null)
            {
                content.Children.Add(view);
            }
        }

        public void RemoveContentStack(View view)
        {
            // Views are matched by reference.
            for (int i = 0; i < content.Children.Count; i++)
            {
                if (content.Children[i] == view)
                {
                    content.Children.RemoveAt(i);
                }
            }
        }

        public void InitDevicePageBase()
        {
            OnDataLoaded();
            StartTranslate();
        }

        public virtual void StartTranslate()
        {
        }

        public virtual void ShowAlarms(object sender, EventArgs e)
        {
            // Needs a parent carousel with at least two children. Otherwise the index lookup
            // throws.
            if (Parent is CarouselPage carousel)
            {
                carousel.CurrentPage = carousel.Children[1];
            }
        }

        public virtual void ShowRequests(object sender, EventArgs e)
        {
            if (Parent is CarouselPage carousel)
            {
                carousel.CurrentPage = carousel.Children[2];
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the page as disposed here. Derived pages override this to release their own
        /// resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            // Clears the busy indicator whenever the page is shown.
            BaseModel.SetBusyState(this, false);
        }

        protected virtual void CreateControl(int index)
        {
            // The stack is inserted at index 0, so later children of the AbsoluteLayout draw on
            // top of it. Its width starts at the screen width until OnSizeAllocated resizes it.
            if (Content is AbsoluteLayout detailLayout)
            {
                content = StackLayoutFactory.CreateGridDetailLayout(index);
                content.WidthRequest = App.ScreenWidth;
                detailLayout.Children.Insert(0, content);
            }
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            // Keeps the stack matched to the page size before the base layout pass runs.
            if (content != null)
            {
                content.WidthRequest = width;
                content.HeightRequest = height;
            }
            base.OnSizeAllocated(width, height);
        }
        protected virtual void FinishDataLoaded()
        {
            if (ViewModel.Alarms == null)
            {
                ViewModel.Alarms = new System.Collections.ObjectModel.ObservableCollection<Alarm>();
            }
            if (ViewModel.Requests == null)
            {
                ViewModel.Requests = new System.Collections.ObjectModel.ObservableCollection<Request>();
            }

            // Alarms are rebuilt from the global list on every call. Requests are never cleared,
            // so existing entries stay.
            ViewModel.Alarms.Clear();
            foreach (Alarm item in AlarmsRoot.Instance.Alarms)
            {
                ViewModel.Alarms.Add(item);
            }

            // With zero alarms, one placeholder whose Id is "Empty" shows the localized empty-data
            // text. It is cleared again on the next call.
            if (ViewModel.Alarms.Count == 0)
            {
                Alarm item = new Alarm
                {
                    Data = ResourceContainer.AppResources["List.EmptyData"].ToString(),
                    Id = "Empty",
                    AlarmIcon = string.Empty
                };
                ViewModel.Alarms.Add(item);
            }

            // The request placeholder leaves Count at 1, so later calls do not add a second one.
            if (ViewModel.Requests.Count == 0)
            {
                Request request = new Request
                {
                    RawStateDescription = ResourceContainer.AppResources["List.EmptyData"].ToString()
                };
                ViewModel.Requests.Add(request);
            }
        }

        protected virtual void OnDataLoaded()
        {
            // Runs on the main thread because the collections are bound to the UI and
            // CreateControl changes the layout. The lists are filled before DataLoaded handlers
            // run.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                FinishDataLoaded();
                DataLoaded?.Invoke(this, EventArgs.Empty);
                if (hasLoaded == false)
                {
                    hasLoaded = true;
                    CreateControl(0);
                }
            });
        }
    }
}
