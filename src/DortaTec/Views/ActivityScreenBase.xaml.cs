/*
 * Overlays a shared view model's busy indicator, attachment menu, photo menu, device choice list
 * and text input box on top of pages that derive from this Xamarin.Forms page. The constructor
 * picks a background color for the current theme, registers the page as App.MainBasePage and binds
 * the page and its named overlay controls to one model. OnAppearing subscribes handlers to static
 * BaseViewModel events and OnDisappearing removes them, so dialog and busy requests reach the page
 * while it is on screen. Handlers switch the visibility of activityFrame, activityStack and their
 * contents, and fill texts, colors and row states through model properties. Taps go to
 * CustomFunction, which derived pages override, and then ask the model to close the dialog.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DortaTec.GlobalResources;
using DortaTec.Interfaces;
using DortaTec.ViewModels;

namespace DortaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityScreenBase : ContentPage
    {
        /// <summary>
        /// Static events, so a handler added from any page stays attached across page instances
        /// until it is removed; OnFinishedNoteInput is raised by OnOKInputClicked with the entered
        /// text and false.
        /// </summary>
        public static event OnFinishData OnFinishedNoteInput;
        public static event OnFinishData OnFinishedAttachmentInput;
        public static event OnFinishData OnFinishedRecordStopInput;
        /// <summary>
        /// Backing field for BaseModel; while it is null, the property falls back to the locator's
        /// model.
        /// </summary>
        private BaseViewModel baseModel;
        /// <summary>
        /// Last page size seen by ActivityScreenBaseSizeChanged.
        /// </summary>
        private double width, height;
        /// <summary>
        /// Shared by all instances; ShowChoiceDialogFrame sets it and the button and cancel
        /// handlers clear it, and while it is set CloseDialogFrame leaves the overlay unchanged.
        /// </summary>
        private static bool ignoreClose;


        /// <summary>
        /// The getter does not cache the fallback: each read while the field is null returns
        /// whatever ViewModelLocator.BaseViewModel currently holds.
        /// </summary>
        public BaseViewModel BaseModel
        {
            get
            {
                if (baseModel == null)
                {
                    return ViewModelLocator.BaseViewModel;
                }

                return baseModel;
            }
            set { baseModel = value; }
        }

        /// <summary>
        /// Passes null, so the page ends up bound to the locator's model.
        /// </summary>
        public ActivityScreenBase() : this(null)
        {
            
        }

        /// <summary>
        /// InitializeComponent must run first because SetBindings and later handlers use the named
        /// controls it creates.
        /// </summary>
        public ActivityScreenBase(BaseViewModel model)
        {
            InitializeComponent();

            if (App.SelectedTheme == DortaTec.Interfaces.Theme.Dark)
            {
                this.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELGrey"]);
            }
            else
            {
                this.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);
            }

            // The most recently constructed page replaces any earlier one as App.MainBasePage.
            App.MainBasePage = this;

            // A null model goes through the property setter with the locator's model; otherwise
            // the given model is stored directly.
            if (model == null)
            {
                this.BaseModel = ViewModelLocator.BaseViewModel;
            }
            else
            {
                baseModel = model;
            }

            SetBindings();
        }

        /// <summary>
        /// Gives the page and each named overlay control the same model as binding context.
        /// </summary>
        protected void SetBindings()
        {
            if (BaseModel == null)
            {
                BaseModel = ViewModelLocator.BaseViewModel;
            }

            this.BindingContext = BaseModel;

            inputFrame.BindingContext = BaseModel;

            activityFrame.BindingContext = BaseModel;
            activityStack.BindingContext = BaseModel;
            activityIndicator.BindingContext = BaseModel;

            dlgCaption.BindingContext = BaseModel;
            dlgButton1.BindingContext = BaseModel;
            dlgButton2.BindingContext = BaseModel;
            dlgButton3.BindingContext = BaseModel;
            dlgButton4.BindingContext = BaseModel;
            dlgCancelButton.BindingContext = BaseModel;
        }

        /// <summary>
        /// Each handler added here has a matching removal in OnDisappearing; an event added here
        /// without its removal there would keep a hidden page reacting to dialogs raised for the
        /// visible one.
        /// </summary>
        protected override void OnAppearing()
        {
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();

            base.OnAppearing();
            this.SizeChanged += ActivityScreenBaseSizeChanged;

            BaseViewModel.BusyChanged += BusyChanged;
            BaseViewModel.ShowPhotoDialogFrame += ShowPhotoDialogFrame;
            BaseViewModel.ShowAttachmentFrame += ShowAttachmentFrame;
            BaseViewModel.ShowDeleteAttachmentFrame += ShowDeleteAttachmentFrame;
            BaseViewModel.ShowChoiceDialogFrame += ShowChoiceDialogFrame;
            BaseViewModel.CloseDialogFrame += CloseDialogFrame;
            BaseViewModel.OnOpenInput += OpenInputDialog;

            // Resets the overlay to the 115 unit busy height each time the page appears.
            SetStackHeight((int)BaseDialogType.None);
        }

        protected override void OnDisappearing()
        {
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();

            base.OnDisappearing();
            this.SizeChanged -= ActivityScreenBaseSizeChanged;

            BaseViewModel.BusyChanged -= BusyChanged;
            BaseViewModel.ShowPhotoDialogFrame -= ShowPhotoDialogFrame;
            BaseViewModel.ShowAttachmentFrame -= ShowAttachmentFrame;
            BaseViewModel.ShowDeleteAttachmentFrame -= ShowDeleteAttachmentFrame;
            BaseViewModel.ShowChoiceDialogFrame -= ShowChoiceDialogFrame;
            BaseViewModel.CloseDialogFrame -= CloseDialogFrame;
            BaseViewModel.OnOpenInput -= OpenInputDialog;
        }

        /// <summary>
        /// Stops at the first matching control type: an Entry gets the foreground text color and
        /// white background, and an Editor or Picker gets only the white background. Other senders
        /// are left unchanged.
        /// </summary>
        protected virtual void EntryFocused(object sender, FocusEventArgs e)
        {
            Entry entry = sender as Entry;
            if (entry != null)
            {
                entry.TextColor = ((Color)ResourceContainer.AppResources["ZENVARELForeground"]);
                entry.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);

                return;
            }

            Editor editor = sender as Editor;
            if (editor != null)
            {
                editor.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);

                return;
            }

            Picker picker = sender as Picker;
            if (picker != null)
            {
                picker.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);
            }
        }

        /// <summary>
        /// Unlike EntryFocused, all three casts are tried without returning early, and the keyboard
        /// is hidden whatever the sender type is.
        /// </summary>
        protected virtual void EntryUnFocused(object sender, FocusEventArgs e)
        {
            Entry entry = sender as Entry;
            if (entry != null)
            {
                entry.TextColor = ((Color)ResourceContainer.AppResources["ZENVARELForeground"]);
                entry.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);
            }

            Editor editor = sender as Editor;
            if (editor != null)
            {
                editor.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);
            }

            Picker picker = sender as Picker;
            if (picker != null)
            {
                picker.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);
            }
            
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
        }

        /// <summary>
        /// Hook for derived pages; OnButtonClicked passes the tapped Label, and the base does
        /// nothing.
        /// </summary>
        protected virtual void CustomFunction(object data)
        {

        }

        /// <summary>
        /// The index is a BaseDialogType cast to int: None gives 115, AddPhoto and Choice give 350,
        /// and any other value keeps 115. iOS and Android use the height as is; other platforms
        /// subtract 40, so Choice becomes 310 there.
        /// </summary>
        private void SetStackHeight(int index)
        {
            int height = 115;

            // Offset Height ist = 40
            switch (index)
            {
                case (int)BaseDialogType.None:
                    height = 115;
                    break;
                case (int)BaseDialogType.AddPhoto:
                    height = 350;
                    break;
                case (int)BaseDialogType.Choice:
                    height = 350;
                    break;
                default:
                    break;
            }

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    activityFrame.HeightRequest = height;
                    activityStack.HeightRequest = height;
                    break;
                case Device.Android:
                    activityFrame.HeightRequest = height;
                    activityStack.HeightRequest = height;
                    break;
                default:
                    activityStack.HeightRequest = height - 40;
                    activityFrame.HeightRequest = height - 40;
                    break;
            }
        }
        
        /// <summary>
        /// Stores the new size only when width or height differs from the stored values.
        /// </summary>
        private void ActivityScreenBaseSizeChanged(object sender, EventArgs e)
        {
            if (this.width != this.Width || this.height != this.Height)
            {
                this.width = this.Width;
                this.height = this.Height;
            }
        }

        /// <summary>
        /// Task.Run makes the handler return at once, and BeginInvokeOnMainThread then applies
        /// every change on the UI thread. The busy flag is mirrored into IsActivityScreen, IsBusy
        /// and the overlay visibility, and the height is reset to 115. Because dialogs are drawn in
        /// the same activityFrame, a busy-off event also hides an open dialog.
        /// </summary>
        private void BusyChanged(object sender, ChangeBusyEventArgs e)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    BaseModel.IndicatorMessage = e.MessageText;

                    SetStackHeight((int)BaseDialogType.None);
                    BaseModel.IsActivityScreen = e.IsBusy;
                    BaseModel.IsBusy = e.IsBusy;
                    // activityIndicator and activityLabel follow the busy flag here but are hidden by
                    // the dialog handlers and shown again by CloseDialogFrame.
                    this.activityFrame.IsVisible = e.IsBusy;
                    this.activityStack.IsVisible = e.IsBusy;
                    activityIndicator.IsVisible = e.IsBusy;
                    activityLabel.IsVisible = e.IsBusy;
                });

            }).ConfigureAwait(false);

        }

        /// <summary>
        /// Opens the attachment menu with only the delete row enabled.
        /// </summary>
        private void ShowDeleteAttachmentFrame(object sender, EventArgs e)
        {
            this.ShowAttachmentFrame(true);
        }

        /// <summary>
        /// Opens the attachment menu with the add rows enabled and delete disabled.
        /// </summary>
        private void ShowAttachmentFrame(object sender, EventArgs e)
        {
            this.ShowAttachmentFrame(false);
        }

        /// <summary>
        /// The busy overlay is hidden through a queued main-thread call, while the model properties
        /// below are set at once on the calling thread.
        /// </summary>
        private void ShowAttachmentFrame(bool onlyDelete)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                activityIndicator.IsVisible = false;
                activityLabel.IsVisible = false;
                this.activityFrame.IsVisible = false;
                this.activityStack.IsVisible = false;
            });

            BaseModel.DialogImage1 = ImageSource.FromFile(ResourceContainer.AppResources["AttachmentDialog.DialogIcon1"].ToString());
            BaseModel.DialogImage2 = ImageSource.FromFile(ResourceContainer.AppResources["AttachmentDialog.DialogIcon2"].ToString());
            BaseModel.DialogImage3 = ImageSource.FromFile(ResourceContainer.AppResources["AttachmentDialog.DialogIcon3"].ToString());
            BaseModel.DialogImage4 = ImageSource.FromFile(ResourceContainer.AppResources["AttachmentDialog.DialogIcon4"].ToString());
            BaseModel.DialogImage5 = ImageSource.FromFile(ResourceContainer.AppResources["AttachmentDialog.DialogIcon5"].ToString());

            BaseModel.DialogText1 = ResourceContainer.AppResources["AttachmentDialog.Button1"].ToString();
            BaseModel.DialogText2 = ResourceContainer.AppResources["AttachmentDialog.Button2"].ToString();
            BaseModel.DialogText3 = ResourceContainer.AppResources["AttachmentDialog.Button3"].ToString();
            BaseModel.DialogText4 = ResourceContainer.AppResources["AttachmentDialog.Button4"].ToString();
            BaseModel.DialogText5 = ResourceContainer.AppResources["AttachmentDialog.Button5"].ToString();

            Color color12 = ((Color)ResourceContainer.AppResources["ZENVARELBlack"]);
            Color color5 = ((Color)ResourceContainer.AppResources["ZENVARELGrey20"]);

            // Rows 1 and 2 are black and enabled for the add menu. With onlyDelete the colors
            // swap, leaving row 5 black and enabled and rows 1 and 2 grey and disabled. Rows 3 and
            // 4 are grey and disabled in both cases.
            if (onlyDelete)
            {
                color12 = (Color)ResourceContainer.AppResources["ZENVARELGrey20"];
                color5 = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
            }

            BaseModel.DialogText1Color = color12;
            BaseModel.DialogText2Color = color12;
            BaseModel.DialogText3Color = (Color)ResourceContainer.AppResources["ZENVARELGrey20"];
            BaseModel.DialogText4Color = (Color)ResourceContainer.AppResources["ZENVARELGrey20"];
            BaseModel.DialogText5Color = color5;

            BaseModel.RowEnabled1 = !onlyDelete;
            BaseModel.RowEnabled2 = !onlyDelete;
            BaseModel.RowEnabled3 = false;
            BaseModel.RowEnabled4 = false;
            BaseModel.RowEnabled5 = onlyDelete;

            BaseModel.DialogCancelText = ResourceContainer.AppResources["AttachmentDialog.Cancel"].ToString();

            // The menu is shown through the separate attachment control, since activityFrame was
            // hidden above.
            BaseModel.IsAddAttachmentScreen = true;
            this.attachment.IsVisible = true;
        }

        /// <summary>
        /// SetDialogText is not awaited, so the frame becomes visible while the camera and media
        /// library permission checks are still running; rows 3 and 4 get their colors when those
        /// checks finish.
        /// </summary>
        private void ShowPhotoDialogFrame(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                activityIndicator.IsVisible = false;
                activityLabel.IsVisible = false;
                SetStackHeight((int)BaseDialogType.AddPhoto);

                SetDialogText();
                this.activityFrame.IsVisible = true;
                this.activityStack.IsVisible = true;
                // Marks the dialog as shown; the layout reset in DialogVisibility runs only when
                // it is hidden again.
                DialogVisibility();
            });
        }

        /// <summary>
        /// ignoreClose is set first, so CloseDialogFrame calls made after this block runs leave the
        /// choice list open until a button or cancel tap clears the flag. SetChoiceDialogText
        /// already sets IsDialogShown, so the DialogVisibility call that follows returns early.
        /// </summary>
        private void ShowChoiceDialogFrame(object sender, DortaTec.TorleLixBase.ChoiceEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                ignoreClose = true;
                activityIndicator.IsVisible = false;
                activityLabel.IsVisible = false;
                SetChoiceDialogText(e);
                this.activityFrame.IsVisible = true;
                this.activityStack.IsVisible = true;
                DialogVisibility();
            });
        }

        /// <summary>
        /// Runs on the main thread and does nothing while ignoreClose is set. Otherwise it restores
        /// the busy layout: height 115, hidden frame and stack, reset dialog layout, and indicator
        /// and label visible again for the next busy display.
        /// </summary>
        private void CloseDialogFrame(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (ignoreClose)
                {
                    return;
                }
                SetStackHeight((int)BaseDialogType.None);
                this.activityFrame.IsVisible = false;
                this.activityStack.IsVisible = false;
                DialogVisibility(false);
                activityIndicator.IsVisible = true;
                activityLabel.IsVisible = true;
            });
        }

        /// <summary>
        /// Acts only when the model's IsOpenInput flag is set, and clears it first, so each request
        /// opens the box once and an event raised without setting the flag again is ignored.
        /// </summary>
        private void OpenInputDialog(object sender, OpenDialogEventArgs e)
        {
            if (BaseModel.IsOpenInput)
            {
                BaseModel.IsOpenInput = false;
            }
            else
            {
                return;
            }

            // Hides any menu layout, shows the input frame on the activity stack, and fills the
            // placeholder, caption and OK and cancel texts from the event and resources.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                DialogVisibility(false);
                
                BaseModel.IsEditorOn = true;
                inputFrame.IsVisible = true;
                // Closing the box sets absInput hidden directly, which ends its IsEditorOn binding,
                // so it is shown again here like inputFrame.
                absInput.IsVisible = true;
                this.activityStack.IsVisible = true;
                absInputEditor.BackgroundColor = ((Color)ResourceContainer.AppResources["ZENVARELWhite"]);
                absInputEditor.Placeholder = e.HintText;

                BaseModel.CaptionDialog = e.CaptionText;
                BaseModel.DialogOKText = ResourceContainer.AppResources["Global.Send"].ToString();
                BaseModel.DialogCancelText = ResourceContainer.AppResources["Global.Cancel"].ToString();
            });
        }

        /// <summary>
        /// Returns when the flag already matches, so the layout reset runs only when the dialog
        /// goes from shown to hidden. Hiding puts the buttons back at the start, the cancel button
        /// at the end and rows 1 to 4 back to black, undoing what the choice and attachment dialogs
        /// set. Showing only sets the flag.
        /// </summary>
        private void DialogVisibility(bool isVisible = true)
        {
            if (BaseModel.IsDialogShown == isVisible)
            {
                return;
            }

            BaseModel.IsDialogShown = isVisible;

            if (!isVisible)
            {
                this.dlgCaption.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.dlgButton1.HorizontalOptions = LayoutOptions.StartAndExpand;
                this.dlgButton2.HorizontalOptions = LayoutOptions.StartAndExpand;
                this.dlgButton3.HorizontalOptions = LayoutOptions.StartAndExpand;
                this.dlgButton4.HorizontalOptions = LayoutOptions.StartAndExpand;
                this.dlgCancelButton.HorizontalOptions = LayoutOptions.EndAndExpand;

                BaseModel.DialogText1Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
                BaseModel.DialogText2Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
                BaseModel.DialogText3Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
                BaseModel.DialogText4Color = (Color)ResourceContainer.AppResources["ZENVARELBlack"];
            }
        }

        /// <summary>
        /// Photo menu rows 1 and 2 are always black. Row 3 is black only with camera permission and
        /// row 4 only with media library permission; otherwise they are gray. The two checks run
        /// one after the other. Colors are converted from System.Drawing ARGB values through a uint
        /// cast.
        /// </summary>
        private async void SetDialogText()
        {
            BaseModel.CaptionDialog = ResourceContainer.AppResources["PhotoDialog.Label"].ToString();

            BaseModel.DialogText1 = ResourceContainer.AppResources["PhotoDialog.Button1"].ToString();
            this.BaseModel.DialogText1Color = Color.FromUint((uint)System.Drawing.Color.Black.ToArgb());

            BaseModel.DialogText2 = ResourceContainer.AppResources["PhotoDialog.Button2"].ToString();
            this.BaseModel.DialogText2Color = Color.FromUint((uint)System.Drawing.Color.Black.ToArgb());
            
            BaseModel.DialogText3 = ResourceContainer.AppResources["PhotoDialog.Button3"].ToString();
            if (await Services.PhotoService.CheckPermission(Plugin.Permissions.Abstractions.Permission.Camera))
            {
                this.BaseModel.DialogText3Color = Color.FromUint((uint)System.Drawing.Color.Black.ToArgb());
            }
            else
            {
                this.BaseModel.DialogText3Color = Color.FromUint((uint)System.Drawing.Color.Gray.ToArgb());
            }

            BaseModel.DialogText4 = ResourceContainer.AppResources["PhotoDialog.Button4"].ToString();
            if (await Services.PhotoService.CheckPermission(Plugin.Permissions.Abstractions.Permission.MediaLibrary))
            {
                this.BaseModel.DialogText4Color = Color.FromUint((uint)System.Drawing.Color.Black.ToArgb());
            }
            else
            {
                this.BaseModel.DialogText4Color = Color.FromUint((uint)System.Drawing.Color.Gray.ToArgb());
            }

            // Set after both permission checks, so the cancel text is the last value to appear.
            BaseModel.DialogCancelText = ResourceContainer.AppResources["PhotoDialog.CancelText"].ToString();
        }

        /// <summary>
        /// All dialog controls are centered and the four row texts cleared, then up to the first
        /// four devices fill rows 1 to 4. With two devices, rows 3 and 4 stay empty and keep their
        /// earlier colors; devices past the fourth get no row.
        /// </summary>
        private void SetChoiceDialogText(DortaTec.TorleLixBase.ChoiceEventArgs eventArgs)
        {
            this.dlgCaption.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.dlgButton1.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.dlgButton2.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.dlgButton3.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.dlgButton4.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.dlgCancelButton.HorizontalOptions = LayoutOptions.CenterAndExpand;

            BaseModel.CaptionDialog = ResourceContainer.AppResources["ChoiceDialog.Label"].ToString();

            BaseModel.DialogText1 = string.Empty;
            BaseModel.DialogText2 = string.Empty;
            BaseModel.DialogText3 = string.Empty;
            BaseModel.DialogText4 = string.Empty;

            BaseModel.DialogCancelText = ResourceContainer.AppResources["ChoiceDialog.CancelText"].ToString();

            // Stored on the model before GetDeviceDescription, which reads from ChoiceList.
            // DeviceList must not be null, because Count is read right after.
            BaseModel.ChoiceList = eventArgs.DeviceList;
             
            if (BaseModel.ChoiceList.Count > 0)
            {
                BaseModel.DialogText1Color = BaseModel.ChoiceList[0].StateForeColor;
                BaseModel.DialogText1 = GetDeviceDescription(0);
            }

            if (BaseModel.ChoiceList.Count > 1)
            {
                BaseModel.DialogText2Color = BaseModel.ChoiceList[1].StateForeColor;
                BaseModel.DialogText2 = GetDeviceDescription(1);
            }

            if (BaseModel.ChoiceList.Count > 2)
            {
                BaseModel.DialogText3Color = BaseModel.ChoiceList[2].StateForeColor;
                BaseModel.DialogText3 = GetDeviceDescription(2);
            }

            if (BaseModel.ChoiceList.Count > 3)
            {
                BaseModel.DialogText4Color = BaseModel.ChoiceList[3].StateForeColor;
                BaseModel.DialogText4 = GetDeviceDescription(3);
            }
            
            // Ends the busy state and marks the dialog as shown, so the later DialogVisibility
            // call has nothing to change.
            SetStackHeight((int)BaseDialogType.Choice);
            BaseModel.IsBusy = false;
            BaseModel.IsDialogShown = true;
        }

        /// <summary>
        /// Returns BaseName when it is non-empty; otherwise returns BaseType and BaseID joined by a
        /// colon under the current culture, for example type Sensor and id 12 give "Sensor: 12".
        /// The index must be below ChoiceList.Count.
        /// </summary>
        private string GetDeviceDescription(int index)
        {
            string s = BaseModel.ChoiceList[index].BaseName;

            if (string.IsNullOrEmpty(s))
            {
                s = string.Format(
                    System.Threading.Thread.CurrentThread.CurrentCulture,
                    "{0}: {1}",
                    BaseModel.ChoiceList[index].BaseType,
                    BaseModel.ChoiceList[index].BaseID);
            }
            else
            {
                s = BaseModel.ChoiceList[index].BaseName;
            }

            return s;
        }

        /// <summary>
        /// Only Label senders are passed to CustomFunction, but every tap clears ignoreClose and
        /// asks the model to close, so a following CloseDialogFrame is no longer ignored.
        /// </summary>
        private void OnButtonClicked(object sender, EventArgs e)
        {
            Label lab = sender as Label;
            if (lab != null)
            {
                CustomFunction(lab);
            }

            ignoreClose = false;
            BaseModel.CloseDialog();
        }

        /// <summary>
        /// Same closing path as a button tap, without calling CustomFunction.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            ignoreClose = false;
            BaseModel.CloseDialog();
        }

        /// <summary>
        /// The text is read before the queued block, because that block clears the editor.
        /// </summary>
        private void OnOKInputClicked(object sender, EventArgs e)
        {
            string input = this.absInputEditor.Text;

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IKeyboardHelper>().HideKeyboard();

                this.absInputEditor.Unfocus();
                BaseModel.IsEditorOn = false;

                inputFrame.IsVisible = false;
                this.activityStack.IsVisible = false;

                this.absInputEditor.Placeholder = ResourceContainer.AppResources["ProcessDialog.Finished.Text"].ToString();

                inputFrame.IsVisible = false;
                absInput.IsVisible = false;
                this.absInputEditor.Text = string.Empty;

                // Calls BusyChanged directly rather than through the model event, so this page
                // shows the data transfer busy overlay after the input box closes.
                var args = new ChangeBusyEventArgs(sender, true, ResourceContainer.AppResources["ActivityText.DataTransfer"].ToString());
                BusyChanged(sender, args);
            });

            // Raised only when a handler is attached, with the captured text and false as the
            // third argument.
            if (OnFinishedNoteInput != null)
            {
                OnFinishedNoteInput.GetInvocationList();
                OnFinishedNoteInput(sender, input, false);
            }
        }
    }
}
