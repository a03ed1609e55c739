/*
 * Builds a settings screen in code. The constructor binds the page to a new SettingsViewModel and
 * builds three stacked sections of labelled switch rows, whose text, toggle state and visibility
 * all come from view-model properties. It then sets the visibility flags from
 * App.IsAdministration. Server switch rows in the first two sections follow the administration
 * flag, while the three push rows in the last section are always flagged visible. The two section
 * heading labels are kept in fields so OnSizeAllocated can stretch them to the page width on every
 * layout pass.
 */
using DortaTec.GlobalResources;
using DortaTec.ViewModels;
using Xamarin.Forms;


namespace DortaTec.Views
{
    /// <summary>
    /// settings page 
    /// </summary>
    public class SettingsPage : ActivityScreenBase
    {
        /// <summary>
        /// Same instance as BaseModel, kept with its concrete type so SetVisibility and the Title
        /// assignment can reach SettingsViewModel members without casting again.
        /// </summary>
        readonly SettingsViewModel viewModel;
        /// <summary>
        /// Heading of the first section; a field rather than a local because OnSizeAllocated
        /// resizes it after construction.
        /// </summary>
        Label labelServer;
        /// <summary>
        /// Heading of the second section, resized alongside labelServer.
        /// </summary>
        Label labelServer2;

        /// <summary>
        /// Initializes the settings page.
        /// </summary>
        public SettingsPage() : base(new SettingsViewModel())
        {
            // Setting BindingContext to the view model makes every binding path used in
            // CreateControls, such as ServerSwitch1, resolve against it; the cast throws
            // InvalidCastException if BaseModel is not a SettingsViewModel.
            BindingContext = viewModel = (SettingsViewModel)this.BaseModel;
            CreateControls();
            // Runs after CreateControls, so the flags it writes land on the properties the row
            // bindings already read.
            SetVisibility();
            // A one-time copy rather than a binding, so a later change to viewModel.Title does not
            // update the page title.
            Title = viewModel.Title;
        }

        /// <summary>
        /// Update size of labels for xamarin forms on screen change 
        /// </summary>
        /// <param name="width">width number</param>
        /// <param name="height">height number</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            // The base call comes first so normal layout still happens; the headings then get the
            // full allocated width, e.g. on a 360-unit-wide page both headings request 360 while
            // switch captions stay at 220. This runs again on each size change, such as rotation.
            base.OnSizeAllocated(width, height);
            labelServer.WidthRequest = width;
            labelServer2.WidthRequest = width;
        }

        /// <summary>
        /// Flags IsVisible0 to IsVisible6 mirror App.IsAdministration, and IsVisible7 to IsVisible9
        /// are forced true. For a non-administrator, only the three push rows among the switch rows
        /// stay visible.
        /// </summary>
        private void SetVisibility()
        {
            viewModel.IsVisible0 = App.IsAdministration;
            viewModel.IsVisible1 = App.IsAdministration;
            viewModel.IsVisible2 = App.IsAdministration;
            viewModel.IsVisible3 = App.IsAdministration;
            viewModel.IsVisible4 = App.IsAdministration;
            viewModel.IsVisible5 = App.IsAdministration;
            viewModel.IsVisible6 = App.IsAdministration;
            viewModel.IsVisible7 = true;
            viewModel.IsVisible8 = true;
            viewModel.IsVisible9 = true;
        }

        /// <summary>
        /// Label and Switch controls for the Settings page.
        /// </summary>
        private void CreateControls()
        {
            // Fixed caption width shared by every switch row, so the switches line up in one
            // column regardless of caption length; e.g. a short caption still occupies 220 units
            // before its switch.
            int switchTextWidth = 220;

            // First-section heading; its text and visibility come from SettingsLabel1 and
            // SettingsLabelVisible1 rather than from SetVisibility.
            labelServer = new Label
            {
                Style = StyleContainer.ZenvarelLabelSettings
            };
            labelServer.SetBinding(Label.TextProperty, "SettingsLabel1");
            labelServer.SetBinding(VisualElement.IsVisibleProperty, "SettingsLabelVisible1");

            // Each switch row repeats this pattern: a fixed-width caption bound to a
            // ServerSwitchText property, a CustomSwitch bound two-way to the matching ServerSwitch
            // property, and a horizontal StackLayout whose visibility binds to an IsVisible flag.
            Label enableSwitchText1 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            enableSwitchText1.SetBinding(Label.TextProperty, "ServerSwitchText1");

            // Casting the resource to Color assumes the ZENVARELGreen key exists in the
            // application resources; the dictionary indexer throws KeyNotFoundException when it
            // does not.
            CustomSwitch enableSwitch1 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],                
                FlowDirection = FlowDirection.LeftToRight
            };
            // TwoWay, so flipping the switch writes the new value back to ServerSwitch1 instead of
            // only displaying it.
            enableSwitch1.SetBinding(Switch.IsToggledProperty, "ServerSwitch1", BindingMode.TwoWay);

            StackLayout sl1 = new StackLayout
            {
                Children = { enableSwitchText1, enableSwitch1 },
                Orientation = StackOrientation.Horizontal,
            };
            // Row visibility follows IsVisible0, which SetVisibility ties to the administration
            // flag.
            sl1.SetBinding(VisualElement.IsVisibleProperty, "IsVisible0", BindingMode.TwoWay);

            Label enableSwitchText2 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            enableSwitchText2.SetBinding(Label.TextProperty, "ServerSwitchText2");

            CustomSwitch enableSwitch2 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            enableSwitch2.SetBinding(Switch.IsToggledProperty, "ServerSwitch2", BindingMode.TwoWay);

            StackLayout sl2 = new StackLayout
            {
                Children = { enableSwitchText2, enableSwitch2 },
                Orientation = StackOrientation.Horizontal,
            };
            sl2.SetBinding(VisualElement.IsVisibleProperty, "IsVisible1", BindingMode.TwoWay);

            Label enableSwitchText3 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            enableSwitchText3.SetBinding(Label.TextProperty, "ServerSwitchText3");

            CustomSwitch enableSwitch3 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],                
                FlowDirection = FlowDirection.LeftToRight
            };
            enableSwitch3.SetBinding(Switch.IsToggledProperty, "ServerSwitch3", BindingMode.TwoWay);

            StackLayout sl3 = new StackLayout
            {
                Children = { enableSwitchText3, enableSwitch3 },
                Orientation = StackOrientation.Horizontal,
            };
            sl3.SetBinding(VisualElement.IsVisibleProperty, "IsVisible2", BindingMode.TwoWay);

            // First section: heading plus three server rows; Fill lets it take the available width
            // and height.
            StackLayout slFirstSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Children = { labelServer, sl1, sl2, sl3 }
            };

            // Second-section heading, bound to SettingsLabel2 and SettingsLabelVisible2 like the
            // first heading.
            labelServer2 = new Label
            {
                Style = StyleContainer.ZenvarelLabelSettings
            };
            labelServer2.SetBinding(Label.TextProperty, "SettingsLabel2");
            labelServer2.SetBinding(VisualElement.IsVisibleProperty, "SettingsLabelVisible2");

            Label enableSwitchText4 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            enableSwitchText4.SetBinding(Label.TextProperty, "ServerSwitchText4");

            CustomSwitch enableSwitch4 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            enableSwitch4.SetBinding(Switch.IsToggledProperty, "ServerSwitch4", BindingMode.TwoWay);

            StackLayout sl4 = new StackLayout
            {
                Children = { enableSwitchText4, enableSwitch4 },
                Orientation = StackOrientation.Horizontal,
            };
            // Second-section rows bind to IsVisible4, IsVisible5 and IsVisible6, all tied to the
            // administration flag by SetVisibility.
            sl4.SetBinding(VisualElement.IsVisibleProperty, "IsVisible4", BindingMode.TwoWay);

            Label enableSwitchText5 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            enableSwitchText5.SetBinding(Label.TextProperty, "ServerSwitchText5");

            CustomSwitch enableSwitch5 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            enableSwitch5.SetBinding(Switch.IsToggledProperty, "ServerSwitch5", BindingMode.TwoWay);

            StackLayout sl5 = new StackLayout
            {
                Children = { enableSwitchText5, enableSwitch5 },
                Orientation = StackOrientation.Horizontal,
            };
            sl5.SetBinding(VisualElement.IsVisibleProperty, "IsVisible5", BindingMode.TwoWay);

            Label enableSwitchText6 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            enableSwitchText6.SetBinding(Label.TextProperty, "ServerSwitchText6");

            CustomSwitch enableSwitch6 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            enableSwitch6.SetBinding(Switch.IsToggledProperty, "ServerSwitch6", BindingMode.TwoWay);

            StackLayout sl6 = new StackLayout
            {
                Children = { enableSwitchText6, enableSwitch6 },
                Orientation = StackOrientation.Horizontal,
            };
            sl6.SetBinding(VisualElement.IsVisibleProperty, "IsVisible6", BindingMode.TwoWay);

            // Second section follows the first: heading, then three server rows.
            StackLayout slSecondSection = new StackLayout
            {
                Children = { labelServer2, sl4, sl5, sl6 }
            };

            // Push rows use the same layout but bind captions to PushSwitchText properties and
            // toggles to PushServiceSwitch properties.
            Label pushLabelText1 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            pushLabelText1.SetBinding(Label.TextProperty, "PushSwitchText1");

            CustomSwitch pushEnableSwitch1 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            pushEnableSwitch1.SetBinding(Switch.IsToggledProperty, "PushServiceSwitch1", BindingMode.TwoWay);

            StackLayout slPush1 = new StackLayout
            {
                Children = { pushLabelText1, pushEnableSwitch1 },
                Orientation = StackOrientation.Horizontal,
            };
            // IsVisible7 to IsVisible9 are always set true by SetVisibility, so these rows show
            // for every user.
            slPush1.SetBinding(VisualElement.IsVisibleProperty, "IsVisible7", BindingMode.TwoWay);

            Label pushLabelText2 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            pushLabelText2.SetBinding(Label.TextProperty, "PushSwitchText2");

            CustomSwitch pushEnableSwitch2 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            pushEnableSwitch2.SetBinding(Switch.IsToggledProperty, "PushServiceSwitch2", BindingMode.TwoWay);

            StackLayout slPush2 = new StackLayout
            {
                Children = { pushLabelText2, pushEnableSwitch2 },
                Orientation = StackOrientation.Horizontal,
            };
            slPush2.SetBinding(VisualElement.IsVisibleProperty, "IsVisible8", BindingMode.TwoWay);

            Label pushLabelText3 = new Label
            {
                Style = StyleContainer.ZenvarelLabelDetailPage,
                WidthRequest = switchTextWidth,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            pushLabelText3.SetBinding(Label.TextProperty, "PushSwitchText3");

            CustomSwitch pushEnableSwitch3 = new CustomSwitch
            {
                OnColor = (Color)App.Current.Resources["ZENVARELGreen"],
                FlowDirection = FlowDirection.LeftToRight
            };
            pushEnableSwitch3.SetBinding(Switch.IsToggledProperty, "PushServiceSwitch3", BindingMode.TwoWay);

            StackLayout slPush3 = new StackLayout
            {
                Children = { pushLabelText3, pushEnableSwitch3 },
                Orientation = StackOrientation.Horizontal,
            };
            slPush3.SetBinding(VisualElement.IsVisibleProperty, "IsVisible9", BindingMode.TwoWay);

            // Third section has no heading label, so OnSizeAllocated has nothing to stretch here.
            StackLayout slThirdSection = new StackLayout
            {
                Children = { slPush1, slPush2, slPush3 }
            };

            // Outer column stacks the three sections; the Thickness gives a 10-unit left margin
            // only, with top, right and bottom at 0.
            StackLayout sl = new StackLayout
            {
                Margin = new Thickness(10, 0, 0, 0),
                Children = { slFirstSection, slSecondSection, slThirdSection },
                BackgroundColor =(Color)App.Current.Resources["ZENVARELWhite"],
            };

            // Wrapping in a ScrollView lets the headings and nine rows scroll when they are taller
            // than the screen.
            this.Content = new ScrollView
            {
                Content = sl
            };
        }

    }
}
