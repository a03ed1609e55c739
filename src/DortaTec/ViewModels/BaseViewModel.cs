/*
 * Base view model for Xamarin.Forms pages. It holds the shared state that views bind to: indicator
 * and layout colors, a five-row dialog, recorder and attachment screens, and busy flags. Every
 * property change is posted to the main thread as a PropertyChanged notification. Static events
 * let views show or close dialog frames that any view model can request. SetBusyState raises
 * BusyChanged and uses a timer to raise the matching "not busy" event and close the dialog, either
 * at once or after a delay.
 */
using DortaTec.TorleLixBase;
using DortaTec.Extensions;
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues.JSONModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = EvdaVex.GlobalValues.JSONModels.Device;
namespace DortaTec.ViewModels
{
    /// <summary>
    /// Implements ITranslator so the constructor can register each instance with the translator
    /// singleton, and IDisposable so the clear timer and lists are released.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged, ITranslator, IDisposable
    {
        #region private fields
        private bool versionOk;
        private string title = string.Empty;
        private int rotation;
        /// <summary>
        /// The color fields start from entries in the app resource dictionary; each stored entry
        /// must be a Color, or the cast throws while the instance is being built.
        /// </summary>
        private Color layoutBackground = (Color)ResourceContainer.AppResources["LayoutBackground"];
        private Color indicatorBackground = (Color)ResourceContainer.AppResources["IndicatorBackground"];
        private Color indicatorForeground = (Color)ResourceContainer.AppResources["IndicatorForeground"];
        private Color indicatorOutline = (Color)ResourceContainer.AppResources["IndicatorOutline"];
        private Color indicatorBorder = (Color)ResourceContainer.AppResources["IndicatorBorder"];
        private bool isDeviceListVisible;
        private bool isDialogShown;
        private bool isActivityScreen;
        private bool isAddAttachmentScreen;
        private bool disposedValue;
        /// <summary>
        /// Backing field for LineBackgroundColor; it has no initializer, so it starts as the
        /// default Color until a caller sets it.
        /// </summary>
        private Color lineColor;
        private bool isEditorOn;
        private bool isSendBusy;
        private bool isRecorderScreen;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so ClearTimerElapsed runs
        /// off the UI thread and relies on CloseDialog and OnPropertyChanged to marshal UI work.
        /// </summary>
        private readonly System.Timers.Timer clearTimer = new System.Timers.Timer();
        /// <summary>
        /// Held as the concrete List, while ChoiceList is typed as IList and can be replaced with
        /// any implementation through its public setter.
        /// </summary>
        private List<Device> deviceList = new List<Device>();
        private IList<Device> choiceList = new List<Device>();
        private string captionDialog = string.Empty;
        private string dialogText1 = string.Empty;
        private string dialogText2 = string.Empty;
        private string dialogText3 = string.Empty;
        private string dialogText4 = string.Empty;
        private string dialogText5 = string.Empty;
        private Color dialogText1Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
        private Color dialogText2Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
        private Color dialogText3Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
        private Color dialogText4Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
        private Color dialogText5Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
        private string dialogCancelText = string.Empty;
        private string dialogOkText = string.Empty;
        private bool rowEnabled1 = true;
        private bool rowEnabled2 = true;
        private bool rowEnabled3 = true;
        private bool rowEnabled4 = true;
        private bool rowEnabled5 = true;
        private ImageSource dialogImage1;
        private ImageSource dialogImage2;
        private ImageSource dialogImage3;
        private ImageSource dialogImage4;
        private ImageSource dialogImage5;
        private string recorderStopText = string.Empty;
        private ImageSource recorderStopImage;


        #endregion


        #region constructor

        /// <summary>
        /// Runs before any subclass constructor body, so the translator registration below receives
        /// an instance whose derived fields are not yet set.
        /// </summary>
        public BaseViewModel()
        {
            // Both branches assign the same pair, overwriting the indicator colors loaded from
            // resources in the field initializers.
            if (App.SelectedTheme == DortaTec.Interfaces.Theme.Light)
            {
                IndicatorBackground = Color.WhiteSmoke;
                IndicatorForeground = Color.Black;
            }
            else
            {
                IndicatorBackground = Color.WhiteSmoke;
                IndicatorForeground = Color.Black;
            }
            // Passes this instance to the shared Translator so it can be handed translation work
            // later.
            DortaTec.GlobalResources.Translator.Instance.RegisterPageForTranslate(this);
            // The handler is attached once here; StartTimer only restarts the same timer and never
            // adds a handler.
            clearTimer.Elapsed += ClearTimerElapsed;
        }

        #endregion

        #region public properties

        public IList<Device> ChoiceList
        {
            get
            {
                return choiceList;
            }
            set
            {
                SetProperty(ref choiceList, value);
            }
        }

        public List<Device> DeviceList
        {
            get
            {
                return deviceList;
            }
            private set
            {
                SetProperty(ref deviceList, value);
            }
        }

        public bool IsSendBusy
        {
            get
            {
                return isSendBusy;
            }
            set
            {
                // SetProperty notifies only when the value changes, and the next line always
                // notifies. A change therefore queues two notifications, and setting the same
                // value still queues one.
                SetProperty(ref isSendBusy, value);
                OnPropertyChanged(nameof(IsSendBusy));
            }
        }

        public bool IsRecorderScreen
        {
            get
            {
                return isRecorderScreen;
            }
            set
            {
                SetProperty(ref isRecorderScreen, value);
                OnPropertyChanged(nameof(IsRecorderScreen));
            }
        }

        public bool IsEditorOn
        {
            get
            {
                return isEditorOn;
            }
            set
            {
                SetProperty(ref isEditorOn, value);
                OnPropertyChanged(nameof(IsEditorOn));
            }
        }

        public bool IsDeviceListVisible
        {
            get
            {
                return isDeviceListVisible;
            }
            set
            {
                SetProperty(ref isDeviceListVisible, value);
            }
        }

        public Color LineBackgroundColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                SetProperty(ref lineColor, value);
            }
        }

        public int IndicatorRotation
        {
            get
            {
                return rotation;
            }
            set
            {
                SetProperty(ref rotation, value);
            }
        }

        /// <summary>
        /// The value lives in App.ActivityMessage rather than in this instance, so every view model
        /// reads the same message, but only this instance's listeners are notified when it is set
        /// here.
        /// </summary>
        public string IndicatorMessage
        {
            get
            {
                return App.ActivityMessage;
            }
            set
            {
                // The incoming text goes through the ReplaceWithRegEx extension with the "/n/r/"
                // pattern and Environment.NewLine before it is stored.
                App.ActivityMessage = value.ReplaceWithRegEx("/n/r/", Environment.NewLine);
                OnPropertyChanged(nameof(IndicatorMessage));
            }
        }

        public Color IndicatorBorder
        {
            get
            {
                return indicatorBorder;
            }
            set
            {
                SetProperty(ref indicatorBorder, value);

            }
        }

        public Color IndicatorOutline
        {
            get
            {
                return indicatorOutline;
            }
            set
            {
                SetProperty(ref indicatorOutline, value);

            }
        }

        public Color IndicatorForeground
        {
            get
            {
                return indicatorForeground;
            }
            set
            {
                SetProperty(ref indicatorForeground, value);

            }
        }

        public Color IndicatorBackground
        {
            get
            {
                return indicatorBackground;
            }
            set
            {
                SetProperty(ref indicatorBackground, value);

            }
        }

        public Color LayoutBackground
        {
            get
            {
                return layoutBackground;
            }
            set
            {
                SetProperty(ref layoutBackground, value);
            }
        }

        /// <summary>
        /// Forms a mutually exclusive pair with IsActivityScreen: switching either one on switches
        /// the other off.
        /// </summary>
        public bool IsAddAttachmentScreen
        {
            get
            {
                // Reading the property while the activity screen is on forces the field to false
                // without raising a notification, so a stale true is never returned.
                if (IsActivityScreen)
                {
                    isAddAttachmentScreen = false;
                }
                return isAddAttachmentScreen;
            }
            // Trace: setting true calls IsActivityScreen = false. That setter skips its own branch
            // because value is false, so there is no recursion, and the field is stored
            // afterwards.
            set
            {
                if (value)
                {
                    IsActivityScreen = false;
                }
                SetProperty(ref isAddAttachmentScreen, value);
                OnPropertyChanged(nameof(IsAddAttachmentScreen));
            }
        }

        public bool IsActivityScreen
        {
            get
            {
                return isActivityScreen;
            }
            // Trace: IsActivityScreen = true first sets IsAddAttachmentScreen = false. That setter
            // leaves IsActivityScreen alone because its value is false, stores false, and
            // notifies. Only then is isActivityScreen set to true.
            set
            {
                if (value)
                {
                    IsAddAttachmentScreen = false;
                }
                SetProperty(ref isActivityScreen, value);
            }
        }

        /// <summary>
        /// Backed by the application-wide App.IsBusy flag, so the value is shared by all view
        /// models.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return App.IsBusy;
            }
            set
            {
                // Turning busy on also turns on the activity screen, which clears the attachment
                // screen through the setter chain above. Turning it off clears the activity screen
                // too.
                IsActivityScreen = value;
                App.IsBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Showing or hiding the dialog mirrors the value into IsActivityScreen, so closing a
        /// dialog also switches the activity screen off.
        /// </summary>
        public bool IsDialogShown
        {
            get
            {
                return isDialogShown;
            }
            set
            {
                IsActivityScreen = value;
                SetProperty(ref isDialogShown, value);
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                SetProperty(ref title, value);
            }
        }

        public string CaptionDialog
        {
            get
            {
                return captionDialog;
            }
            set
            {
                SetProperty(ref captionDialog, value);
            }
        }

        public bool RowEnabled1
        {
            get
            {
                return rowEnabled1;
            }
            set
            {
                SetProperty(ref rowEnabled1, value);
            }
        }

        public bool RowEnabled2
        {
            get
            {
                return rowEnabled2;
            }
            set
            {
                SetProperty(ref rowEnabled2, value);
            }
        }

        public bool RowEnabled3
        {
            get
            {
                return rowEnabled3;
            }
            set
            {
                SetProperty(ref rowEnabled3, value);
            }
        }

        public bool RowEnabled4
        {
            get
            {
                return rowEnabled4;
            }
            set
            {
                SetProperty(ref rowEnabled4, value);
            }
        }

        public bool RowEnabled5
        {
            get
            {
                return rowEnabled5;
            }
            set
            {
                SetProperty(ref rowEnabled5, value);
            }
        }

        public ImageSource DialogImage1
        {
            get
            {
                return dialogImage1;
            }
            set
            {
                SetProperty(ref dialogImage1, value);

            }
        }

        public ImageSource DialogImage2
        {
            get
            {
                return dialogImage2;
            }
            set
            {
                SetProperty(ref dialogImage2, value);

            }
        }

        public ImageSource DialogImage3
        {
            get
            {
                return dialogImage3;
            }
            set
            {
                SetProperty(ref dialogImage3, value);

            }
        }

        public ImageSource DialogImage4
        {
            get
            {
                return dialogImage4;
            }
            set
            {
                SetProperty(ref dialogImage4, value);

            }
        }

        public ImageSource DialogImage5
        {
            get
            {
                return dialogImage5;
            }
            set
            {
                SetProperty(ref dialogImage5, value);

            }
        }

        public string DialogText1
        {
            get
            {
                return dialogText1;
            }
            set
            {
                SetProperty(ref dialogText1, value);

            }
        }

        public string DialogText2
        {
            get
            {
                return dialogText2;
            }
            set
            {
                SetProperty(ref dialogText2, value);

            }
        }

        public string DialogText3
        {
            get
            {
                return dialogText3;
            }
            set
            {
                SetProperty(ref dialogText3, value);
            }
        }

        public string DialogText4
        {
            get
            {
                return dialogText4;
            }
            set
            {
                SetProperty(ref dialogText4, value);

            }
        }

        public string DialogText5
        {
            get
            {
                return dialogText5;
            }
            set
            {
                SetProperty(ref dialogText5, value);

            }
        }

        public Color DialogText1Color
        {
            get
            {
                return dialogText1Color;
            }
            set
            {
                SetProperty(ref dialogText1Color, value);

            }
        }

        public Color DialogText2Color
        {
            get
            {
                return dialogText2Color;
            }
            set
            {
                SetProperty(ref dialogText2Color, value);

            }
        }

        public Color DialogText3Color
        {
            get
            {
                return dialogText3Color;
            }
            set
            {
                SetProperty(ref dialogText3Color, value);

            }
        }

        public Color DialogText4Color
        {
            get
            {
                return dialogText4Color;
            }
            set
            {
                SetProperty(ref dialogText4Color, value);

            }
        }

        public Color DialogText5Color
        {
            get
            {
                return dialogText5Color;
            }
            set
            {
                SetProperty(ref dialogText5Color, value);

            }
        }

        public string DialogOKText
        {
            get
            {
                return dialogOkText;
            }
            set
            {
                SetProperty(ref dialogOkText, value);
            }
        }

        public string DialogCancelText
        {
            get
            {
                return dialogCancelText;
            }
            set
            {
                SetProperty(ref dialogCancelText, value);
            }
        }

        public string RecorderStopText
        {
            get
            {
                return recorderStopText;
            }
            set
            {
                SetProperty(ref recorderStopText, value);
            }
        }

        public ImageSource RecorderStopImage
        {
            get
            {
                return recorderStopImage;
            }
            set
            {
                SetProperty(ref recorderStopImage, value);
            }
        }

        public bool VersionOK
        {
            get
            {
                return versionOk;
            }
            set
            {
                SetProperty(ref versionOk, value);
                SetProperty(ref versionOk, value);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification; OpenInputDialog sets it and ClearAll
        /// resets it.
        /// </summary>
        public bool IsOpenInput { get; set; }

        #endregion

        #region some events


        /// <summary>
        /// The dialog and busy events are static, so a view that subscribes once receives the
        /// request from whichever view model raises it.
        /// </summary>
        public static event EventHandler<ChangeBusyEventArgs> BusyChanged;

        public static event EventHandler ShowPhotoDialogFrame;

        public static event EventHandler ShowAttachmentFrame;

        public static event EventHandler ShowDeleteAttachmentFrame;

        /// <summary>
        /// Carries the choice data in its ChoiceEventArgs; ShowChoiceDialog passes the arguments
        /// through unchanged.
        /// </summary>
        public static event EventHandler<ChoiceEventArgs> ShowChoiceDialogFrame;

        public static event EventHandler CloseDialogFrame;

        /// <summary>
        /// Raised by OpenInputDialog with the messaging flag, hint and caption for the input frame.
        /// </summary>
        public static event EventHandler<OpenDialogEventArgs> OnOpenInput;

        /// <summary>
        /// Handlers run on the main thread because OnPropertyChanged posts every invocation there.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unlike PropertyChanged, this is raised synchronously on the caller's thread by
        /// OnDataLoaded.
        /// </summary>
        public event EventHandler DataLoaded;


        #endregion


        #region public methods

        /// <summary>
        /// Entry point subclasses call to run their StartTranslate override; the base
        /// implementation does nothing.
        /// </summary>
        public void InitBase()
        {
            this.StartTranslate();
        }

        #region event call methods

        /// <summary>
        /// Raises BusyChanged with the message, then schedules the matching "not busy" step.
        /// waitSeconds 3 sets a 3000 ms interval before the dialog closes and busy=false is raised;
        /// 0 or a negative value does both straight away.
        /// </summary>
        public void SetBusyState(object sender, bool isBusy, string message = "", int waitSeconds = 0)
        {
            // Without any BusyChanged subscriber nothing happens at all: no timer starts and no
            // dialog is closed.
            if (BusyChanged != null)
            {
                ChangeBusyEventArgs args = new ChangeBusyEventArgs(sender, isBusy, message);
                BusyChanged?.Invoke(sender, args);

                if (waitSeconds > 0)
                {
                    this.StartTimer(waitSeconds);
                }
                else
                {
                    // Runs the elapsed handler synchronously with a null ElapsedEventArgs, so a
                    // busy=true call with no wait is followed at once by a busy=false event and a
                    // queued dialog close.
                    ClearTimerElapsed(this, null);
                }
            }
        }

        /// <summary>
        /// Marks the input as open before raising the event, so handlers already see IsOpenInput as
        /// true.
        /// </summary>
        public void OpenInputDialog(object sender, bool isMessaging, string hintText, string captionText)
        {
            IsOpenInput = true;
            OpenDialogEventArgs args = new OpenDialogEventArgs(isMessaging, hintText, captionText);
            OnOpenInput?.Invoke(sender, args);
        }

        public void ShowAttachmentDialog(object sender)
        {
            ShowAttachmentFrame?.Invoke(sender, EventArgs.Empty);
        }

        public void ShowDeleteAttachmentDialog(object sender)
        {
            ShowDeleteAttachmentFrame?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Uses this instance as the sender, while the attachment variants forward the sender
        /// supplied by the caller.
        /// </summary>
        public void ShowPhotoDialog()
        {
            ShowPhotoDialogFrame?.Invoke(this, EventArgs.Empty);
        }

        public void ShowChoiceDialog(ChoiceEventArgs eventArgs)
        {
            ShowChoiceDialogFrame?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// The whole reset is queued on the main thread, so it runs after this method returns, in
        /// order with any property notifications already posted.
        /// </summary>
        public void CloseDialog()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Empties the list object currently assigned to ChoiceList; if ChoiceList holds a
                // fixed-size or read-only list, the Clear call throws.
                ChoiceList.Clear();
                // Run before the event so listeners of CloseDialogFrame already see the cleared
                // captions, texts and flags.
                ClearAll();
                CloseDialogFrame?.Invoke(this, EventArgs.Empty);
            });
        }

        #endregion

        /// <summary>
        /// Hides the device list whenever an item is selected, whatever the item is; ItemTapped
        /// below does the same for taps.
        /// </summary>
        public void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            this.IsDeviceListVisible = false;
        }

        public void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            this.IsDeviceListVisible = false;
        }


        /// <summary>
        /// Overridden by subclasses to load their translated texts; called through InitBase.
        /// </summary>
        public virtual void StartTranslate()
		{
		}

        /// <summary>
        /// Standard dispose pattern; SuppressFinalize stops the runtime from also calling a
        /// finalizer after an explicit dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name. Because the invoke is posted to
        /// the main thread, listeners get the notification after the setter returns and may read a
        /// newer value than the one that triggered it.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            });
        }

        #endregion

        #region protected methods

        /// <summary>
        /// disposedValue makes repeated calls harmless: only the first one with disposing true
        /// stops the timer and clears the lists.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    clearTimer.Stop();
                    clearTimer.Dispose();
                    // Clears the list instances themselves, so any code still holding the
                    // DeviceList or ChoiceList reference sees them empty.
                    deviceList.Clear();
                    choiceList.Clear();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Returns true and notifies only when the value differs. Example: Title "" to "A" stores
        /// it and returns true, and setting "A" again returns false with no event.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // Uses the default equality comparer, so strings and Colors compare by value and
            // reference types without overrides compare by reference.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // The optional callback runs after the field is stored and before the notification is
            // queued.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Lets subclasses signal listeners that their data has finished loading.
        /// </summary>
        protected void OnDataLoaded()
        {
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Resets the dialog state after closing. The IsDialogShown and IsAddAttachmentScreen
        /// assignments also clear IsActivityScreen through their setters.
        /// </summary>
        private void ClearAll()
        {
            IsDialogShown = false;
            IsDeviceListVisible = false;
            IsRecorderScreen = false;
            IsAddAttachmentScreen = false;
            CaptionDialog = string.Empty;
            DialogText1 = string.Empty;
            DialogText2 = string.Empty;
            DialogText3 = string.Empty;
            DialogText4 = string.Empty;
            // DialogText5, the row images, colors and enabled flags, and DialogOKText keep their
            // values here, so each dialog that uses them has to set them again.
            DialogCancelText = string.Empty;
            IsOpenInput = false;
        }

        /// <summary>
        /// Called either by the timer on a pool thread or directly by SetBusyState on the caller's
        /// thread; sender is the timer or this instance.
        /// </summary>
        private void ClearTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer's AutoReset is left at its default true, so stopping it here keeps Elapsed
            // from firing again every interval.
            StopTimer();
            CloseDialog();
            ChangeBusyEventArgs args = new ChangeBusyEventArgs(sender, false, string.Empty);
            // The busy=false event is raised on the current thread, while the dialog close above
            // is queued on the main thread.
            BusyChanged?.Invoke(sender, args);
        }

        private void StopTimer()
        {
            clearTimer.Stop();
        }

        /// <summary>
        /// Restarts the countdown, so a second SetBusyState with a wait replaces the first pending
        /// one.
        /// </summary>
        private void StartTimer(int waitSeconds)
        {
            // Stopping first makes the new interval count from now rather than from the earlier
            // start.
            clearTimer.Stop();
            // The seconds are multiplied as int before being widened to the double interval, so
            // values above 2,147,483 overflow and give a wrong interval.
            clearTimer.Interval = waitSeconds * 1000;
            clearTimer.Start();
        }


        #endregion

    }
}
