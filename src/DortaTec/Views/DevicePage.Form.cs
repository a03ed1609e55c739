/*
 * Builds a device detail page whose whole view tree is created on the main thread in CreateControl
 * and wired to view-model properties by name through bindings. The page also reloads alarms from
 * the server, at most once per five seconds across all instances, and hands alarm and request taps
 * on to the base page. The fields for buttons and frames are filled only inside CreateControl's
 * main-thread callback. OnSizeAllocated then shrinks them for narrow or short screens and skips
 * any that are still null. The static lastRefresh timestamp is shared state that throttles
 * refreshes on appearing.
 */
using DortaTec.GlobalResources;
using DortaTec.ViewModels;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;
using static EvdaVex.GlobalValues.Enumerations;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DortaTec.Views
{
    /// <summary>
    /// Relies on the base page for ViewModel, DetailStack, IconFrame, serverName, deviceNumber and
    /// AddContentStack; this class only supplies the layout and the alarm refresh.
    /// </summary>
    public class DevicePage : DevicePageBase, ITranslator
    {

        /// <summary>
        /// These control fields stay null until the main-thread callback in CreateControl assigns
        /// them, so any code that reads them must allow for null.
        /// </summary>
        private Button requests;
        private Button alarms;
        private Frame fraGoods;
        private Frame fraRejects;
        private Frame fraZyklus;
        private StackLayout stackInfo;
        private Frame detailFrame;
        private StackLayout progressStack;

        public DevicePage()
        {
        }

        /// <summary>
        /// Passes false as the last base argument; every other argument goes to the base
        /// constructor unchanged.
        /// </summary>
        public DevicePage(DeviceDetailPages parent, string server, string deviceNumber, DeviceType deviceType, string customerName, DevicePageViewModel model) : base(parent, server, deviceNumber, deviceType, customerName, model, false)
        {
        }

        public override void StartTranslate()
        {
            // The title is taken from the resource keyed "DeviceTypeName." plus the device type,
            // so a type named X looks up "DeviceTypeName.X". If DeviceDetail is null on every
            // pass, the title set by the base is kept.
            base.StartTranslate();
            for (var i = 0; i < 50; i++)
            {
                if (ViewModel.DeviceDetail != null)
                {
                    Title = ResourceContainer.AppResources["DeviceTypeName." + ViewModel.DeviceDetail.DeviceType].ToString();
                    break;
                }
            }
            // Machine info text is forced to the white resource colour after the base translation,
            // overriding whatever the base set.
            ViewModel.MachineInfoTextColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
        }

        /// <summary>
        /// Declared async void as an event handler, so callers cannot await it; the catch block is
        /// the only place its failures surface, shown in the info box.
        /// </summary>
        public override async void RefreshCommand(object sender, EventArgs e)
        {
            try
            {
                await WebRequesterFactory.DefaultWebRequester.ReadAlarms(serverName, deviceNumber, true);
                // Only the false-to-true transition is handled: when HasAlarms is already true,
                // AlarmCounter is not updated here even if the count changed, and an empty alarm
                // list never clears the flag.
                if ((ViewModel.HasAlarms == false) && (AlarmsRoot.Instance.Alarms.Count > 0))
                {
                    ViewModel.HasAlarms = true;
                    ViewModel.AlarmCounter = AlarmsRoot.Instance.Alarms.Count;
                    // Property-changed is raised after both values are set, so bound alarm
                    // controls pick up the flag and the counter together.
                    ViewModel.RaiseOnPropertyChanged();
                }
            }
            catch (Exception ex)
            {
                Services.InfoBox.DefaultBox.ShowMessage(ex);
            }
        }

        public override void ShowAlarms(object sender, EventArgs e)
        {
            base.ShowAlarms(sender, e);
            // When the page is hosted in a DeviceDetailPages, its model is told to refresh as
            // well, so the containing page reflects whatever the base handler changed.
            if (Parent is DeviceDetailPages page)
            {
                page.Model.RaiseOnPropertyChanged();
            }
        }

        public override void ShowRequests(object sender, EventArgs e)
        {
            base.ShowRequests(sender, e);
            if (Parent is DeviceDetailPages page)
            {
                page.Model.RaiseOnPropertyChanged();
            }
        }

        protected override void CreateControl(int index)
        {
            // Always passes 1 to the base, whatever index was given.
            base.CreateControl(1);

            // All views are built on the main thread because CreateControl may be called from a
            // worker; fields like detailFrame and alarms stay null until this runs, which is why the
            // size handler checks them.
            Device.BeginInvokeOnMainThread(() =>
              {
                  // One colour is shared by the machine and plant labels: black unless the device
                  // detail carries production data, in which case the production colour is used.
                  Color textColor = Color.Black;
                  if ((ViewModel.DeviceDetail != null) && (ViewModel.DeviceDetail.Production != null))
                  {
                      textColor = ViewModel.DeviceDetail.Production.ProductionColor;
                  }


                  // Each font size drops for screens narrower than 350 units (32 to 24 here, 16 to
                  // 14 and 28 to 22 below), which is the same threshold OnSizeAllocated uses for
                  // the buttons.
                  int fontSize = 32;

                  if (App.ScreenWidth < 350)
                  {
                      fontSize = 24;
                  }

                  var machine = new Label
                  {
                      Margin = new Thickness(0, 0, 0, 0),
                      BackgroundColor = Color.Transparent,
                      HorizontalOptions = LayoutOptions.Center,
                      VerticalOptions = LayoutOptions.Center,
                      HorizontalTextAlignment = TextAlignment.Center,
                      VerticalTextAlignment = TextAlignment.Center,
                      FontFamily = ResourceContainer.AppResources["CompanyFont - LT"].ToString(),
                      FontSize = fontSize,
                      FontAttributes = FontAttributes.Bold,
                      TextColor = textColor
                  };
                  // Bindings name properties on the page's binding context as strings. A name that
                  // does not exist there leaves the control empty without an exception, so
                  // renaming a view-model property means updating these strings.
                  machine.SetBinding(Label.TextProperty, new Binding("Label1"));


                  fontSize = 16;

                  if (App.ScreenWidth < 350)
                  {
                      fontSize = 14;
                  }

                  var plant = new Label
                  {
                      BackgroundColor = Color.Transparent,
                      HorizontalOptions = LayoutOptions.Center,
                      VerticalOptions = LayoutOptions.Center,
                      HorizontalTextAlignment = TextAlignment.Center,
                      VerticalTextAlignment = TextAlignment.Center,
                      FontFamily = ResourceContainer.AppResources["CompanyFont - LT"].ToString(),
                      FontSize = fontSize,
                      FontAttributes = FontAttributes.Bold,
                      TextColor = textColor,
                      Margin = new Thickness(0, 0, 0, 10)
                  };
                  plant.SetBinding(Label.TextProperty, new Binding("Label2"));

                  var stackDetailLabels = new StackLayout
                  {
                      Style = StyleContainer.ZenvarelDetailPageLabelStack,
                      Margin = new Thickness(5, 0, 0, 3)
                  };
                  stackDetailLabels.Children.Add(machine);
                  stackDetailLabels.Children.Add(plant);


                  // The alarm button keeps its grey background only until the AlarmButtonColor
                  // binding supplies a value. Its starting width of 150 is cut to 120 on narrow
                  // screens in OnSizeAllocated.
                  alarms = new Button
                  {
                      Margin = new Thickness(0, 10, 2, 8),
                      HorizontalOptions = LayoutOptions.Center,
                      VerticalOptions = LayoutOptions.Fill,
                      HeightRequest = 50,
                      WidthRequest = 150,
                      BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGrey20"],
                      TextColor = Color.White
                  };
                  // Clicks go through this class's overrides, so the parent model refresh runs
                  // after the base handling.
                  alarms.Clicked += ShowAlarms;
                  alarms.SetBinding(Button.TextProperty, "AlarmButtonText");
                  alarms.SetBinding(VisualElement.BackgroundColorProperty, "AlarmButtonColor");

                  requests = new Button
                  {
                      Margin = new Thickness(2, 10, 0, 8),
                      HorizontalOptions = LayoutOptions.Center,
                      VerticalOptions = LayoutOptions.Fill,
                      HeightRequest = 50,
                      WidthRequest = 150,
                      TextColor = Color.White
                  };
                  requests.Clicked += ShowRequests;
                  requests.SetBinding(Button.TextProperty, "RequestButtonText");
                  requests.SetBinding(VisualElement.BackgroundColorProperty, "RequestButtonColor");

                  // Two 150-wide buttons plus 10 spacing and their 2-unit inner margins need about
                  // 314 units, which is why narrow screens shrink them to 120 each.
                  var stackRequests = new StackLayout
                  {
                      HorizontalOptions = LayoutOptions.Center,
                      Margin = new Thickness(0, 0, 0, 10),
                      VerticalOptions = LayoutOptions.Fill,
                      Orientation = StackOrientation.Horizontal,
                      Spacing = 10
                  };
                  stackRequests.Children.Add(alarms);
                  stackRequests.Children.Add(requests);


                  fontSize = 28;

                  if (App.ScreenWidth < 350)
                  {
                      fontSize = 22;
                  }
                  var txtStatus = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailLabel,
                      TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"],
                      Margin = new Thickness(0, 0, 0, 0),
                      HorizontalTextAlignment = TextAlignment.Center,
                      HorizontalOptions = LayoutOptions.Fill,
                      VerticalOptions = LayoutOptions.Fill,
                      FontSize = fontSize,
                      FontAttributes = FontAttributes.Bold
                  };
                  txtStatus.SetBinding(Label.TextProperty, "ProgressText");
                  txtStatus.SetBinding(VisualElement.IsVisibleProperty, "ProgressTextIsVisible");

                  var txtPercent = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailLabel,
                      Margin = new Thickness(0, 0, 0, 0),
                      HorizontalTextAlignment = TextAlignment.Center,
                      HorizontalOptions = LayoutOptions.Fill,
                      VerticalOptions = LayoutOptions.Fill
                  };
                  txtPercent.SetBinding(Label.TextProperty, new Binding("Label4"));

                  var barPercent = new ProgressBar
                  {
                      Margin = new Thickness(0, 15, 0, 20),
                      ProgressColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                      HeightRequest = 10
                  };
                  // ProgressBar expects ProcessValue as a fraction from 0 to 1. The bar's own
                  // visibility binding applies inside the progressStack visibility binding, so
                  // both must be true for it to show.
                  barPercent.SetBinding(ProgressBar.ProgressProperty, new Binding("ProcessValue"));
                  barPercent.SetBinding(VisualElement.IsVisibleProperty, "ProgressBarIsVisible");

                  progressStack = new StackLayout
                  {
                      Style = StyleContainer.ZenvarelDetailPageLabelStack,
                      Margin = new Thickness(0, 0, 0, 0)
                  };
                  progressStack.Children.Add(txtStatus);
                  progressStack.Children.Add(txtPercent);
                  progressStack.Children.Add(barPercent);
                  // IsProgressVisible hides the status text, percent label and bar as a group,
                  // whatever their individual visibility bindings say.
                  progressStack.SetBinding(VisualElement.IsVisibleProperty, "IsProgressVisible");

                  var txtGoodParts = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailValue
                  };
                  txtGoodParts.SetBinding(Label.TextProperty, "Label6");



                  var txtGoodPartsName = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailLabel
                  };
                  txtGoodPartsName.SetBinding(Label.TextProperty, "Label3");


                  // In each of the three info frames, the label styled as a value sits above the
                  // label styled as a caption. For rejects and cycle, that means the variables
                  // named "...Name" come first.
                  var goodPartsStack = new StackLayout
                  {
                      VerticalOptions = LayoutOptions.Fill,
                      HorizontalOptions = LayoutOptions.Fill
                  };
                  goodPartsStack.Children.Add(txtGoodParts);
                  goodPartsStack.Children.Add(txtGoodPartsName);


                  // The three info frames start at 90 by 90; OnSizeAllocated narrows them to 70 on
                  // screens shorter than 600.
                  fraGoods = new Frame
                  {
                      Style = StyleContainer.ZenvarelDetailPageGroupFrame,
                      HeightRequest = 90,
                      WidthRequest = 90,
                      MinimumHeightRequest = 90,
                      Margin = new Thickness(0, 0, 0, 0),
                      Content = goodPartsStack
                  };
                  fraGoods.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleGoods");

                  //Ausschuss
                  var txtNGParts = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailLabel
                  };
                  txtNGParts.SetBinding(Label.TextProperty, "Label7");


                  var txtNGPartsName = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailValue
                  };
                  txtNGPartsName.SetBinding(Label.TextProperty, "Label5");


                  var ngPartsStack = new StackLayout
                  {
                      VerticalOptions = LayoutOptions.Fill,
                      HorizontalOptions = LayoutOptions.Fill
                  };
                  ngPartsStack.Children.Add(txtNGPartsName);
                  ngPartsStack.Children.Add(txtNGParts);

                  fraRejects = new Frame
                  {
                      Style = StyleContainer.ZenvarelDetailPageGroupFrame,
                      HeightRequest = 90,
                      WidthRequest = 90,
                      MinimumHeightRequest = 90,
                      Margin = new Thickness(5, 0, 5, 0),
                      Content = ngPartsStack
                  };
                  fraRejects.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleRejects");

                  var txtZyklus = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailLabel
                  };
                  txtZyklus.SetBinding(Label.TextProperty, "Label8");


                  var txtZyklusName = new Label
                  {
                      Style = StyleContainer.ZenvarelDetailValue
                  };
                  txtZyklusName.SetBinding(Label.TextProperty, "Label9");


                  var zyklusStack = new StackLayout
                  {
                      VerticalOptions = LayoutOptions.Fill,
                      HorizontalOptions = LayoutOptions.Fill
                  };
                  zyklusStack.Children.Add(txtZyklusName);
                  zyklusStack.Children.Add(txtZyklus);

                  // Unlike the goods and rejects frames, this frame has no visibility binding, so
                  // nothing here ever hides it.
                  fraZyklus = new Frame
                  {
                      Style = StyleContainer.ZenvarelDetailPageGroupFrame,
                      HeightRequest = 90,
                      WidthRequest = 90,
                      MinimumHeightRequest = 90,
                      Margin = new Thickness(0, 0, 0, 0),
                      Content = zyklusStack
                  };

                  // Spacing is 0, so the gap between frames comes only from the 5-unit side
                  // margins on the rejects frame. The 100 height leaves room over the frames' 90.
                  stackInfo = new StackLayout
                  {
                      HeightRequest = 100,
                      Orientation = StackOrientation.Horizontal,
                      HorizontalOptions = LayoutOptions.Center,
                      Spacing = 0,
                      Margin = new Thickness(0, 0, 0, 0)
                  };
                  stackInfo.Children.Add(fraGoods);
                  stackInfo.Children.Add(fraRejects);
                  stackInfo.Children.Add(fraZyklus);


                  // Children are stacked top to bottom in the order added: title labels, buttons,
                  // progress, then the info row.
                  DetailStack = new StackLayout
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand
                  };
                  DetailStack.Children.Add(stackDetailLabels);
                  DetailStack.Children.Add(stackRequests);
                  DetailStack.Children.Add(progressStack);
                  DetailStack.Children.Add(stackInfo);

                  // Negative margins pull the frame two units past its container on three sides;
                  // on iOS the block below replaces them with a plain, borderless, shadowless
                  // frame.
                  detailFrame = new Frame
                  {
                      Style = StyleContainer.ZenvarelDetailPageGroupFrame,
                      Margin = new Thickness(-2, -2, -2, 5),
                      BorderColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"],
                      Content = DetailStack
                  };

                  if (Device.RuntimePlatform == Device.iOS)
                  {
                      detailFrame.CornerRadius = 0;
                      detailFrame.HasShadow = false;
                      detailFrame.BorderColor = Color.Transparent;
                      detailFrame.Margin = new Thickness(0, 2, 0, 0);
                  }

                  // The frame is handed to the base page, which places it. The icon frame is then
                  // hidden so only this detail layout shows.
                  AddContentStack(detailFrame);

                  if (IconFrame != null)
                  {
                      IconFrame.IsVisible = false;
                  }
              });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Any open keyboard is closed each time the page appears.
            DependencyService.Get<Interfaces.IKeyboardHelper>().HideKeyboard();

            // Refresh is throttled by the shared timestamp: after a refresh at t = 0, appearing at
            // t = 3 skips it because t = 5 is not earlier than t = 3, while appearing at t = 6
            // refreshes again. The first appearance always refreshes because lastRefresh starts at
            // DateTime.MinValue.
            if (lastRefresh.AddSeconds(5.0) < DateTime.Now)
            {
                RefreshCommand(this, EventArgs.Empty);
                // The timestamp is set as soon as the refresh starts, not when it finishes,
                // because RefreshCommand is not awaited.
                lastRefresh = DateTime.Now;
            }

            // Clearing the busy state runs on a thread-pool task that is neither awaited nor
            // observed, so OnAppearing returns without waiting for it.
            _ = Task.Run(() => { BaseModel.SetBusyState(this, false, string.Empty, 0); }).ConfigureAwait(false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The layout is driven by App.ScreenWidth and App.ScreenHeight rather than the width
            // and height passed in; on a 320-wide screen the frame requests 280. Null checks cover
            // calls made before CreateControl's callback has built the controls.
            if (detailFrame != null)
            {
                detailFrame.WidthRequest = App.ScreenWidth - 40;
                detailFrame.HeightRequest = App.ScreenHeight - 40;
            }

            // Widths are only ever reduced here: a later call on a larger screen does not restore
            // the 150 button width or the 90 frame width set in CreateControl.
            if (App.ScreenWidth < 350)
            {
                if (requests != null)
                {
                    requests.WidthRequest = 120;
                }

                if (alarms != null)
                {
                    alarms.WidthRequest = 120;
                }

            }

            if (App.ScreenHeight < 600)
            {
                if (fraGoods != null)
                {
                    fraGoods.WidthRequest = 70;
                }

                if (fraRejects != null)
                {
                    fraRejects.WidthRequest = 70;
                }

                if (fraZyklus != null)
                {
                    fraZyklus.WidthRequest = 70;
                }

            }

            // The base is called after the size requests are changed, so its layout pass already
            // sees the new values.
            base.OnSizeAllocated(width, height);

        }

        /// <summary>
        /// Static, so every DevicePage instance shares one throttle window for the refresh in
        /// OnAppearing.
        /// </summary>
        static DateTime lastRefresh = DateTime.MinValue;

    }
}
