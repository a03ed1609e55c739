/*
 * Builds the page's overlays in code: a text-input dialog, an attachment picker, a recorder row
 * and a busy/choice panel. Each is centred in one absolute layout, shows or hides by its viewmodel
 * bindings, and sends taps to the page's handlers.
 */
namespace DortaTec.Views
{
    using Xamarin.Forms;

    public partial class ActivityScreenBase : ContentPage
    {
        private AbsoluteLayout absoluteLayout;
        private Frame inputFrame, attachment, recorder, activityFrame;
        private StackLayout absInput, absInputStack, activityStack;
        private Label absInputCaption, absInputCancelButtonBase, absInputOkButtonBase, activityLabel;
        private Label dlgCaption, dlgButton1, dlgButton2, dlgButton3, dlgButton4, dlgCancelButton;
        private ActivityIndicator absInputActivity, activityIndicator;
        private Editor absInputEditor;

        /// <summary>
        /// Builds every overlay in code; all are stacked centred and the viewmodel's bindings
        /// decide which one shows.
        /// </summary>
        private void InitializeComponent()
        {
            absoluteLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(2, 0, 2, 0)
                    : Device.RuntimePlatform == Device.Android
                        ? new Thickness(2)
                        : new Thickness(0)
            };
            Grid.SetRow(absoluteLayout, 1);
            absoluteLayout.SetBinding(VisualElement.BackgroundColorProperty, "LayoutBackground");

            // Text input dialog
            inputFrame = new Frame();
            inputFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditorOn", BindingMode.OneWay));
            inputFrame.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");
            inputFrame.SetBinding(Frame.OutlineColorProperty, "IndicatorOutline");
            inputFrame.SetBinding(Frame.BorderColorProperty, "IndicatorBorder");
            AbsoluteLayout.SetLayoutFlags(inputFrame, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(inputFrame, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            absInput = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 300d
            };
            absInput.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditorOn", BindingMode.OneWay));
            absInput.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");

            absInputCaption = new Label
            {
                TextColor = Color.Black,
                FontSize = 20d,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            absInputCaption.SetBinding(VisualElement.IsVisibleProperty, "IsEditorOn");
            absInputCaption.SetBinding(Label.TextProperty, "CaptionDialog");
            absInput.Children.Add(absInputCaption);

            absInputActivity = new ActivityIndicator();
            absInputActivity.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSendBusy", BindingMode.OneWay));
            absInputActivity.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsSendBusy", BindingMode.OneWay));
            absInputActivity.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsSendBusy", BindingMode.OneWay));
            absInput.Children.Add(absInputActivity);

            absInputEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges
            };
            absInput.Children.Add(absInputEditor);

            absInputStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 300d
            };
            absInputStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditorOn", BindingMode.OneWay));
            absInputStack.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");

            absInputCancelButtonBase = new Label
            {
                AutomationId = "7",
                TextColor = Color.Green,
                FontSize = 18d,
                FontAttributes = FontAttributes.None,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20, 20, 20, 5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            absInputCancelButtonBase.SetBinding(VisualElement.IsVisibleProperty, "IsEditorOn");
            absInputCancelButtonBase.SetBinding(Label.TextProperty, "DialogCancelText");
            var cancelInputTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            cancelInputTap.Tapped += OnCancelInputClicked;
            absInputCancelButtonBase.GestureRecognizers.Add(cancelInputTap);
            absInputStack.Children.Add(absInputCancelButtonBase);

            absInputOkButtonBase = new Label
            {
                AutomationId = "6",
                TextColor = Color.Green,
                FontSize = 18d,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20, 20, 20, 5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            absInputOkButtonBase.SetBinding(VisualElement.IsVisibleProperty, "IsEditorOn");
            absInputOkButtonBase.SetBinding(Label.TextProperty, "DialogOKText");
            var okInputTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            okInputTap.Tapped += OnOKInputClicked;
            absInputOkButtonBase.GestureRecognizers.Add(okInputTap);
            absInputStack.Children.Add(absInputOkButtonBase);

            absInput.Children.Add(absInputStack);
            inputFrame.Content = absInput;
            absoluteLayout.Children.Add(inputFrame);

            // Attachment picker
            attachment = new Frame();
            attachment.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAddAttachmentScreen", BindingMode.TwoWay));
            attachment.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");
            attachment.SetBinding(Frame.OutlineColorProperty, "IndicatorOutline");
            attachment.SetBinding(Frame.BorderColorProperty, "IndicatorBorder");
            AbsoluteLayout.SetLayoutFlags(attachment, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(attachment, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var attachmentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });

            var attachmentImage1 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25d,
                WidthRequest = 25d
            };
            attachmentImage1.SetBinding(VisualElement.IsEnabledProperty, "RowEnabled1");
            attachmentImage1.SetBinding(Image.SourceProperty, "DialogImage1");
            Grid.SetRow(attachmentImage1, 0);
            Grid.SetColumn(attachmentImage1, 0);
            var attachmentImage1Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            attachmentImage1Tap.Tapped += OnAttachment1Clicked;
            attachmentImage1.GestureRecognizers.Add(attachmentImage1Tap);
            attachmentGrid.Children.Add(attachmentImage1);

            var attachmentImage2 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25d,
                WidthRequest = 25d
            };
            attachmentImage2.SetBinding(VisualElement.IsEnabledProperty, "RowEnabled2");
            attachmentImage2.SetBinding(Image.SourceProperty, "DialogImage2");
            Grid.SetRow(attachmentImage2, 1);
            Grid.SetColumn(attachmentImage2, 0);
            var attachmentImage2Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            attachmentImage2Tap.Tapped += OnAttachment2Clicked;
            attachmentImage2.GestureRecognizers.Add(attachmentImage2Tap);
            attachmentGrid.Children.Add(attachmentImage2);

            var attachmentLabel1 = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                WidthRequest = 180d
            };
            attachmentLabel1.SetBinding(VisualElement.IsEnabledProperty, "RowEnabled1");
            attachmentLabel1.SetBinding(Label.TextProperty, "DialogText1");
            attachmentLabel1.SetBinding(Label.TextColorProperty, "DialogText1Color");
            Grid.SetRow(attachmentLabel1, 0);
            Grid.SetColumn(attachmentLabel1, 1);
            var attachmentLabel1Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            attachmentLabel1Tap.Tapped += OnAttachment1Clicked;
            attachmentLabel1.GestureRecognizers.Add(attachmentLabel1Tap);
            attachmentGrid.Children.Add(attachmentLabel1);

            var attachmentLabel2 = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                WidthRequest = 180d
            };
            attachmentLabel2.SetBinding(VisualElement.IsEnabledProperty, "RowEnabled2");
            attachmentLabel2.SetBinding(Label.TextProperty, "DialogText2");
            attachmentLabel2.SetBinding(Label.TextColorProperty, "DialogText2Color");
            Grid.SetRow(attachmentLabel2, 1);
            Grid.SetColumn(attachmentLabel2, 1);
            var attachmentLabel2Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            attachmentLabel2Tap.Tapped += OnAttachment2Clicked;
            attachmentLabel2.GestureRecognizers.Add(attachmentLabel2Tap);
            attachmentGrid.Children.Add(attachmentLabel2);

            var attachmentSeparator = new Label
            {
                Text = "",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Black,
                WidthRequest = 180d
            };
            Grid.SetRow(attachmentSeparator, 2);
            Grid.SetColumn(attachmentSeparator, 0);
            Grid.SetColumnSpan(attachmentSeparator, 2);
            attachmentGrid.Children.Add(attachmentSeparator);

            var attachmentCancelButton = new Button
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                WidthRequest = 300d
            };
            attachmentCancelButton.SetBinding(Button.TextProperty, "DialogCancelText");
            Grid.SetRow(attachmentCancelButton, 3);
            Grid.SetColumn(attachmentCancelButton, 0);
            Grid.SetColumnSpan(attachmentCancelButton, 2);
            attachmentCancelButton.Clicked += OnCancelAttachmentClicked;
            attachmentGrid.Children.Add(attachmentCancelButton);

            attachment.Content = attachmentGrid;
            absoluteLayout.Children.Add(attachment);

            // Recorder
            recorder = new Frame();
            recorder.SetBinding(VisualElement.IsVisibleProperty, "IsRecorderScreen");
            recorder.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");
            recorder.SetBinding(Frame.OutlineColorProperty, "IndicatorOutline");
            recorder.SetBinding(Frame.BorderColorProperty, "IndicatorBorder");
            AbsoluteLayout.SetLayoutFlags(recorder, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(recorder, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var recorderGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            recorderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            recorderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            recorderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });

            var recorderImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25d,
                WidthRequest = 25d
            };
            recorderImage.SetBinding(Image.SourceProperty, "DialogImage1");
            Grid.SetRow(recorderImage, 0);
            Grid.SetColumn(recorderImage, 0);
            var recorderImageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            recorderImageTap.Tapped += OnRecordStopClicked;
            recorderImage.GestureRecognizers.Add(recorderImageTap);
            recorderGrid.Children.Add(recorderImage);

            var recorderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                WidthRequest = 180d
            };
            recorderLabel.SetBinding(Label.TextProperty, "DialogText4");
            Grid.SetRow(recorderLabel, 0);
            Grid.SetColumn(recorderLabel, 1);
            var recorderLabelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            recorderLabelTap.Tapped += OnRecordStopClicked;
            recorderLabel.GestureRecognizers.Add(recorderLabelTap);
            recorderGrid.Children.Add(recorderLabel);

            recorder.Content = recorderGrid;
            absoluteLayout.Children.Add(recorder);

            // Busy indicator and choice dialog
            activityFrame = new Frame
            {
                WidthRequest = 300d,
                HeightRequest = 95d
            };
            activityFrame.SetBinding(VisualElement.IsVisibleProperty, "IsActivityScreen");
            activityFrame.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");
            activityFrame.SetBinding(Frame.OutlineColorProperty, "IndicatorOutline");
            activityFrame.SetBinding(Frame.BorderColorProperty, "IndicatorBorder");
            AbsoluteLayout.SetLayoutFlags(activityFrame, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(activityFrame, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            activityStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 300d,
                HeightRequest = 95d
            };
            activityStack.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            activityStack.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");

            activityIndicator = new ActivityIndicator();
            activityIndicator.SetBinding(ActivityIndicator.ColorProperty, "IndicatorForeground");
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            activityIndicator.SetBinding(VisualElement.IsEnabledProperty, "IsBusy");
            activityStack.Children.Add(activityIndicator);

            activityLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            activityLabel.SetBinding(Label.TextColorProperty, "IndicatorForeground");
            activityLabel.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            activityLabel.SetBinding(Label.TextProperty, "IndicatorMessage");
            activityStack.Children.Add(activityLabel);

            dlgCaption = new Label
            {
                FontSize = 20d,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            dlgCaption.SetBinding(Label.TextColorProperty, "IndicatorForeground");
            dlgCaption.SetBinding(VisualElement.IsVisibleProperty, "IsDialogShown");
            dlgCaption.SetBinding(Label.TextProperty, "CaptionDialog");
            var dlgCaptionTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dlgCaptionTap.Tapped += OnButtonClicked;
            dlgCaption.GestureRecognizers.Add(dlgCaptionTap);
            activityStack.Children.Add(dlgCaption);

            dlgButton1 = new Label
            {
                AutomationId = "1",
                FontSize = 18d,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20, 15, 20, 0)
            };
            dlgButton1.SetBinding(Label.TextColorProperty, "DialogText1Color");
            dlgButton1.SetBinding(VisualElement.IsVisibleProperty, "IsDialogShown");
            dlgButton1.SetBinding(Label.TextProperty, "DialogText1");
            var dlgButton1Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dlgButton1Tap.Tapped += OnButtonClicked;
            dlgButton1.GestureRecognizers.Add(dlgButton1Tap);
            activityStack.Children.Add(dlgButton1);

            dlgButton2 = new Label
            {
                AutomationId = "2",
                FontSize = 18d,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            dlgButton2.SetBinding(Label.TextColorProperty, "DialogText2Color");
            dlgButton2.SetBinding(VisualElement.IsVisibleProperty, "IsDialogShown");
            dlgButton2.SetBinding(Label.TextProperty, "DialogText2");
            var dlgButton2Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dlgButton2Tap.Tapped += OnButtonClicked;
            dlgButton2.GestureRecognizers.Add(dlgButton2Tap);
            activityStack.Children.Add(dlgButton2);

            dlgButton3 = new Label
            {
                AutomationId = "3",
                FontSize = 18d,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20, 0, 20, 0)
            };
            dlgButton3.SetBinding(Label.TextColorProperty, "DialogText3Color");
            dlgButton3.SetBinding(VisualElement.IsVisibleProperty, "IsDialogShown");
            dlgButton3.SetBinding(Label.TextProperty, "DialogText3");
            var dlgButton3Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dlgButton3Tap.Tapped += OnButtonClicked;
            dlgButton3.GestureRecognizers.Add(dlgButton3Tap);
            activityStack.Children.Add(dlgButton3);

            dlgButton4 = new Label
            {
                AutomationId = "4",
                FontSize = 18d,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20, 0, 20, 0)
            };
            dlgButton4.SetBinding(Label.TextColorProperty, "DialogText4Color");
            dlgButton4.SetBinding(VisualElement.IsVisibleProperty, "IsDialogShown");
            dlgButton4.SetBinding(Label.TextProperty, "DialogText4");
            var dlgButton4Tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dlgButton4Tap.Tapped += OnButtonClicked;
            dlgButton4.GestureRecognizers.Add(dlgButton4Tap);
            activityStack.Children.Add(dlgButton4);

            dlgCancelButton = new Label
            {
                AutomationId = "5",
                TextColor = Color.Green,
                FontSize = 18d,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20, 20, 20, 5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            dlgCancelButton.SetBinding(VisualElement.IsVisibleProperty, "IsDialogShown");
            dlgCancelButton.SetBinding(Label.TextProperty, "DialogCancelText");
            var dlgCancelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dlgCancelTap.Tapped += OnCancelClicked;
            dlgCancelButton.GestureRecognizers.Add(dlgCancelTap);
            activityStack.Children.Add(dlgCancelButton);

            activityFrame.Content = activityStack;
            absoluteLayout.Children.Add(activityFrame);

            Content = absoluteLayout;
        }
    }
}
