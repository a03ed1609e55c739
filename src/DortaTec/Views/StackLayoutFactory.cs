/*
 * Builds Xamarin.Forms view trees in code for list rows, detail headers and list items, each bound
 * by property-name strings to whatever BindingContext the host supplies. Small builders (icon
 * overlay, device image, three-line text block, extra-device badge) are composed by the grid row
 * and detail header methods, so changing one builder changes every layout that calls it. Taps on
 * row parts call CustomOverviewCell with an "id|group" key, and taps on the detail header's tab
 * captions are passed on through three static events. Each call creates new controls and keeps no
 * state apart from those events.
 */
using DortaTec.Controls;
using DortaTec.GlobalResources;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public static class StackLayoutFactory
    {
        /// <summary>
        /// Static events, so every detail header built by CreateGridDetailLayout raises these same
        /// three events, and a subscriber stays attached until it unsubscribes itself.
        /// </summary>
        public static event System.EventHandler Tab1Clicked;
        public static event System.EventHandler Tab2Clicked;
        public static event System.EventHandler Tab3Clicked;

        /// <summary>
        /// Places five 15x15 status icons at fixed points in an AbsoluteLayout, forming two rows
        /// with the technician icon set between the columns. Passing detail true moves the icons
        /// right to fit the detail header's image, e.g. lockIconDemand moves from x 45 to 45 + 14 =
        /// 59.
        /// </summary>
        public static StackLayout CreateIconStackLayout(bool detail = false)
        {
            int contractMargin = detail ? 9 : 0;
            int demandMargin = detail ? 14 : 0;
            int detailHeaderMargin = detail ? 12 : 0;

            AbsoluteLayout topImageLayout = new AbsoluteLayout();

            // Starts hidden and shows only when HasNoContract is true; the lock icons below and
            // the request and technician icons follow the same pattern with their own flags.
            Image lockIconContract = new Image { IsVisible = false, Style = StyleContainer.ZenvarelIconOverview, Source = ImageSource.FromFile(ResourceContainer.AppResources["State.Contract.Locked"].ToString()) };
            lockIconContract.SetBinding(Image.IsVisibleProperty, "HasNoContract");
            // No layout flags are set, so these bounds are plain device units: x 10 (19 with
            // detail), y 45, 15 wide and 15 high.
            AbsoluteLayout.SetLayoutBounds(lockIconContract, new Rectangle(10 + contractMargin, 45, 15, 15));

            Image lockIconDemand = new Image { IsVisible = false, Style = StyleContainer.ZenvarelIconOverview, Source = ImageSource.FromFile(ResourceContainer.AppResources["State.Compliance"].ToString()) };
            lockIconDemand.SetBinding(Image.IsVisibleProperty, "HasNotAllCompliance");
            AbsoluteLayout.SetLayoutBounds(lockIconDemand, new Rectangle(45 + demandMargin, 45, 15, 15));

            Image requestIcon = new Image { IsVisible = false, Style = StyleContainer.ZenvarelIconOverview, Source = ImageSource.FromFile(ResourceContainer.AppResources["State.Request.Unselected"].ToString()) };
            requestIcon.SetBinding(Image.IsVisibleProperty, "HasRequests");
            // Uses the same x as the contract lock, so the two share a column, with the request
            // icon in the top row.
            AbsoluteLayout.SetLayoutBounds(requestIcon, new Rectangle(10 + contractMargin, 2, 15, 15));

            // Always visible; only its image source changes, coming from
            // ProductionStateImageSource.
            Image stateIcon = new Image { Style = StyleContainer.ZenvarelIconOverview };
            stateIcon.SetBinding(Image.SourceProperty, "ProductionStateImageSource");
            AbsoluteLayout.SetLayoutBounds(stateIcon, new Rectangle(46 + demandMargin, 1, 15, 15));

            Image technicanConnected = new Image { IsVisible = false, Style = StyleContainer.ZenvarelIconOverview, Source = ImageSource.FromFile(ResourceContainer.AppResources["State.Technican.Blue"].ToString()) };
            technicanConnected.SetBinding(Image.IsVisibleProperty, "TechnicanConnected");
            // y -5 lifts this icon above the top row, and x 28.5 places it between the two
            // columns; with detail it moves by 12 instead of 9 or 14.
            AbsoluteLayout.SetLayoutBounds(technicanConnected, new Rectangle(28.5 + detailHeaderMargin, -5, 15, 15));


            topImageLayout.Children.Add(lockIconContract);
            topImageLayout.Children.Add(lockIconDemand);
            topImageLayout.Children.Add(requestIcon);
            topImageLayout.Children.Add(stateIcon);
            topImageLayout.Children.Add(technicanConnected);

            // The extra StackLayout around the AbsoluteLayout gives the overlay a 2-unit left
            // margin and keeps it at the start, so the negative top margin set by callers moves
            // the whole group.
            StackLayout imageHolderLayout = new StackLayout
            {
                Margin = new Thickness(2,0,0,0),
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            imageHolderLayout.Children.Add(topImageLayout);

            return imageHolderLayout;
        }

        /// <summary>
        /// Stacks the machine image with the icon overlay. The overlay is pulled up by a -75 top
        /// margin so it lies over the image instead of below it. That value depends on the image
        /// height set by ZenvarelImageOverview, so the two must change together.
        /// </summary>
        public static StackLayout CreateDeviceImageStackLayout(bool detail = false)
        {
            // The icon overlay is added after the image in a vertical stack, so without the
            // pull-up margin it would appear below the picture.
            StackLayout iconStackLayout = CreateIconStackLayout(detail);
            iconStackLayout.Margin = new Thickness(0,-75,0,0);

            Image deviceImage = new Image
            {
                Style = StyleContainer.ZenvarelImageOverview,
                IsVisible = true
            };
            deviceImage.SetBinding(Image.SourceProperty, "MachineImage");

            StackLayout imageLayout = new StackLayout
            {
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            imageLayout.Children.Add(deviceImage);
            imageLayout.Children.Add(iconStackLayout);
            

            return imageLayout;
        }

        /// <summary>
        /// Same image and container as CreateDeviceImageStackLayout but with no icon overlay; the
        /// group row uses this.
        /// </summary>
        public static StackLayout CreateBoxImageStackLayout()
        {
            Image deviceImage = new Image
            {
                Style = StyleContainer.ZenvarelImageOverview,
                IsVisible = true
            };
            deviceImage.SetBinding(Image.SourceProperty, "MachineImage");

            StackLayout imageLayout = new StackLayout
            {
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            imageLayout.Children.Add(deviceImage);

            return imageLayout;
        }

        /// <summary>
        /// Three stacked labels bound to Line1, Line2 and Line3; the first is bold and has the top
        /// and left margin that sets the whole block's offset.
        /// </summary>
        public static StackLayout CreateInformationStackLayout()
        {

            // The single space gives the label text until the binding supplies Line1.
            Label textLine1 = new Label { Style = StyleContainer.ZenvarelLabelOverviewBold, Text = " " };
            textLine1.Margin = new Thickness(10, 6, 0, 0);
            textLine1.SetBinding(Label.TextProperty, "Line1", BindingMode.TwoWay);
            Label textLine2 = new Label { Style = StyleContainer.ZenvarelLabelOverview, Text = " " };
            textLine2.SetBinding(Label.TextProperty, "Line2", BindingMode.TwoWay);
            Label textLine3 = new Label { Style = StyleContainer.ZenvarelLabelOverview, Text = " " };
            textLine3.SetBinding(Label.TextProperty, "Line3", BindingMode.TwoWay);

            //add stackLayout
            StackLayout infoStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };

            infoStackLayout.Children.Add(textLine1);
            infoStackLayout.Children.Add(textLine2);
            infoStackLayout.Children.Add(textLine3);

            return infoStackLayout;
        }

        /// <summary>
        /// Builds the extra-device badge: a fixed 50x50 robot image with the DeviceCounter number
        /// drawn over it. Example: the image starts 20 down and is 50 high, and the label's -75 top
        /// margin lifts it back over the image so the count sits on the picture.
        /// </summary>
        public static StackLayout CreateAddionalImages()
        {
            int imageMargin = -75;
            int topMargin = 20;
            int rightMargin = 0;

            Image deviceImage = new Image
            {
                Source = ImageSource.FromFile(ResourceContainer.AppResources["Image.DEFAULTROBOT"].ToString()),
                Style = StyleContainer.ZenvarelImageOverview,
                IsVisible = true,
                Margin = new Thickness(0,topMargin,0,10),
                WidthRequest = 50,
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };

            Label numberLabel = new Label
            {
                Margin = new Thickness(0,imageMargin,0,0),
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 14
            };
            // DeviceCounter is shown as text, so a number reaches the label through the binding's
            // string conversion.
            numberLabel.SetBinding(Label.TextProperty, "DeviceCounter");

            StackLayout holderLayout = new StackLayout()
            {
                Margin = new Thickness(0,0,rightMargin,0),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"]
            };

            holderLayout.Children.Add(deviceImage);
            holderLayout.Children.Add(numberLabel);

            // The whole badge, image and count, is hidden unless AdditionalDevices is true.
            holderLayout.SetBinding(StackLayout.IsVisibleProperty, "AdditionalDevices");
            return holderLayout;
        }

        /// <summary>
        /// Builds the detail page header: the device image with the shifted icon overlay and the
        /// three text lines in a green bar, with a row of three tab captions below. index picks the
        /// highlighted caption: 1 for the first, 2 for the second and any other value, 0 and 3
        /// included, for the third.
        /// </summary>
        public static StackLayout CreateGridDetailLayout(int index)
        {
            StackLayout imageLayout = CreateDeviceImageStackLayout(true);
            StackLayout infoStackLayout = CreateInformationStackLayout();

            //inner stack
            StackLayout detailParentLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10),
                HeightRequest = 70,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"]
            };
            detailParentLayout.Children.Add(imageLayout);
            detailParentLayout.Children.Add(infoStackLayout);
            // Replaces the Center set above with the bound HeaderOptions when the context provides
            // it.
            detailParentLayout.SetBinding(StackLayout.HorizontalOptionsProperty, "HeaderOptions");

            FormattedString formattedString = new FormattedString();

            Span span1;
            Span span2;
            Span span3;

            int mediumSize = 18;
            int smallSize = 14;
            int bigSizeDifference = 4;

            // On iOS smallSize becomes 14 + 4 = 18, the same as mediumSize, so there the
            // highlighted tab differs only in white colour and bold.
            if (Device.RuntimePlatform == Device.iOS)
            {
                smallSize = smallSize + bigSizeDifference;
            }

            if(index == 1)
            {
                // Concatenating the resource with a string calls its ToString; the five trailing
                // spaces are the only gap between captions, which is why the last span has none.
                span1 = new Span() { Text = ResourceContainer.AppResources["DevicePage.Title"] + "     ", ForegroundColor = Color.White, FontSize = mediumSize, FontAttributes = FontAttributes.Bold };
                span2 = new Span() { Text = ResourceContainer.AppResources["DeviceAlarmPage.Title"] + "     ", ForegroundColor = Color.Black, FontSize = smallSize, FontAttributes = FontAttributes.None };
                span3 = new Span() { Text = ResourceContainer.AppResources["DeviceRequestsPage.Title"].ToString(), ForegroundColor = Color.Black, FontSize = smallSize, FontAttributes = FontAttributes.None };
            } else if(index == 2)
            {
                span1 = new Span() { Text = ResourceContainer.AppResources["DevicePage.Title"] + "     ", ForegroundColor = Color.Black, FontSize = smallSize, FontAttributes = FontAttributes.None };
                span2 = new Span() { Text = ResourceContainer.AppResources["DeviceAlarmPage.Title"] + "     ", ForegroundColor = Color.White, FontSize = mediumSize, FontAttributes = FontAttributes.Bold };
                span3 = new Span() { Text = ResourceContainer.AppResources["DeviceRequestsPage.Title"].ToString(), ForegroundColor = Color.Black, FontSize = smallSize, FontAttributes = FontAttributes.None };
            } else
            {
                span1 = new Span() { Text = ResourceContainer.AppResources["DevicePage.Title"] + "     ", ForegroundColor = Color.Black, FontSize = smallSize, FontAttributes = FontAttributes.None };
                span2 = new Span() { Text = ResourceContainer.AppResources["DeviceAlarmPage.Title"] + "     ", ForegroundColor = Color.Black, FontSize = smallSize, FontAttributes = FontAttributes.None };
                span3 = new Span() { Text = ResourceContainer.AppResources["DeviceRequestsPage.Title"].ToString(), ForegroundColor = Color.White, FontSize = mediumSize, FontAttributes = FontAttributes.Bold };
            }

            // Each tab has its own recognizer on its own span, so a tap on one caption raises only
            // that tab's event. The sender passed on is the label that holds the span.
            TapGestureRecognizer tappedHeaderOne = new TapGestureRecognizer();
            tappedHeaderOne.Tapped += OnTab1Clicked;
            TapGestureRecognizer tappedHeaderTwo = new TapGestureRecognizer();
            tappedHeaderTwo.Tapped += OnTab2Clicked;
            TapGestureRecognizer tappedHeaderThree = new TapGestureRecognizer();
            tappedHeaderThree.Tapped += OnTab3Clicked;

            span1.GestureRecognizers.Add(tappedHeaderOne);
            span2.GestureRecognizers.Add(tappedHeaderTwo);
            span3.GestureRecognizers.Add(tappedHeaderThree);

            formattedString.Spans.Add(span1);
            formattedString.Spans.Add(span2);
            formattedString.Spans.Add(span3);

            Label menuText = new Label
            {
                FormattedText = formattedString
            };
            // IsTabVisible hides the whole caption row, all three tabs at once.
            menuText.SetBinding(Label.IsVisibleProperty, "IsTabVisible");

            StackLayout parentTabGridDetailLayout = new StackLayout()
            {
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center
            };
            parentTabGridDetailLayout.Children.Add(menuText);

            StackLayout detailLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                Margin = new Thickness(0, 0, 0, 0),
            };
            detailLayout.Children.Add(detailParentLayout);
            detailLayout.Children.Add(parentTabGridDetailLayout);

            return detailLayout;
        }

        /// <summary>
        /// Builds one overview row as a grid: image with icon overlay in column 0, text in column
        /// 1, extra-device badge in column 2, and two hidden labels in columns 3 and 4.
        /// </summary>
        public static View CreateGridOverviewLayout()
        {
            StackLayout imageLayout = CreateDeviceImageStackLayout(false);
            StackLayout infoStackLayout = CreateInformationStackLayout();
            StackLayout additionalImageLayout = CreateAddionalImages();

            // These hidden labels keep GroupInternalId and InternalId on the row so the tap
            // handlers can read the current values when a tap happens, not when the row is built.
            Label infoGroup = new Label() { IsVisible = false };
            infoGroup.SetBinding(Label.TextProperty, "GroupInternalId", BindingMode.TwoWay);
            Label infoKey = new Label() { IsVisible = false };
            infoKey.SetBinding(Label.TextProperty, "InternalId", BindingMode.TwoWay);

            TapGestureRecognizer tapImage = new TapGestureRecognizer();
            // The key is InternalId, a bar, then GroupInternalId, e.g. "A7" and "G2" give "A7|G2";
            // a null Text becomes an empty string in C# concatenation, giving "|G2".
            tapImage.Tapped += (s, e) => {
                CustomOverviewCell.OnItemClicked(infoKey.Text + "|" + infoGroup.Text);
            };

            TapGestureRecognizer tapLabel = new TapGestureRecognizer();
            tapLabel.Tapped += (s, e) => {
                CustomOverviewCell.OnItemClicked(infoKey.Text + "|" + infoGroup.Text);
            };

            // Only the badge reports a child click; the image and the text both report an item
            // click with the same key.
            TapGestureRecognizer tapChild = new TapGestureRecognizer();
            tapChild.Tapped += (s, e) => {
                CustomOverviewCell.OnChildClick(infoKey.Text + "|" + infoGroup.Text);
            };

            imageLayout.GestureRecognizers.Add(tapImage);
            infoStackLayout.GestureRecognizers.Add(tapLabel);
            additionalImageLayout.GestureRecognizers.Add(tapChild);

            Grid mainGrid = new Grid
            {
                Style = StyleContainer.ZenvarelGridOverview,
            };
            mainGrid.Children.Add(imageLayout, 0, 0);
            mainGrid.Children.Add(infoStackLayout, 1, 0);
            mainGrid.Children.Add(additionalImageLayout, 2, 0);
            mainGrid.Children.Add(infoKey, 3, 0);
            mainGrid.Children.Add(infoGroup, 4, 0);
            // A fixed light grey, replaced by the bound LineBackgroundColor when the item supplies
            // it.
            mainGrid.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"];

            mainGrid.SetBinding(Grid.BackgroundColorProperty, "LineBackgroundColor");

            return mainGrid;
        }

        /// <summary>
        /// Group row: the image without the icon overlay and the text block in two columns, with no
        /// tap handlers and no row colour binding, so it keeps the fixed light grey.
        /// </summary>
        public static View CreateGridGroupOverviewLayout()
        {
            StackLayout imageLayout = CreateBoxImageStackLayout();
            StackLayout infoStackLayout = CreateInformationStackLayout();


            Grid mainGrid = new Grid
            {
                Style = StyleContainer.ZenvarelGridOverview,
            };
            mainGrid.Children.Add(imageLayout, 0, 0);
            mainGrid.Children.Add(infoStackLayout, 1, 0);
            mainGrid.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"];

            return mainGrid;
        }

        /// <summary>
        /// Returns the same row as CreateGridOverviewLayout.
        /// </summary>
        public static View CreateGridLayout() 
        {
            return CreateGridOverviewLayout();
        }

        /// <summary>
        /// Alarm list item: a 30x30 icon from AlarmIcon next to a 60-high block with the Data
        /// header and the Time line.
        /// </summary>
        public static View CreateAlarmLayout() 
        {
            //Description Layout
            Image alarmIcon = new Image
            {
                Style = StyleContainer.ZenvarelImageOverview,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30,
                HeightRequest = 30
            };
            alarmIcon.SetBinding(Image.SourceProperty, "AlarmIcon", BindingMode.TwoWay);

            Label textHoldingHeader = new Label { Style = StyleContainer.ZenvarelLabelOverviewBold, Margin = new Thickness(0, 10, 0, 0), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, FontSize = 14, Text = " " };
            textHoldingHeader.SetBinding(Label.TextProperty, "Data");
            Label textHoldingDescription = new Label { Style = StyleContainer.ZenvarelLabelOverview, Margin = new Thickness(0, 0, 0, 0), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Text = " " };
            textHoldingDescription.SetBinding(Label.TextProperty, "Time");

            StackLayout textHolder = new StackLayout()
            {
                HeightRequest = 60,
                Margin = new Thickness(10, 0, 0, 0),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            textHolder.Children.Add(textHoldingHeader);
            textHolder.Children.Add(textHoldingDescription);

            StackLayout parentDescriptionLayout = new StackLayout()
            {
                Margin = new Thickness(10,0,0,0),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            parentDescriptionLayout.Children.Add(alarmIcon);
            parentDescriptionLayout.Children.Add(textHolder);

            return parentDescriptionLayout;
        }

        /// <summary>
        /// Request list item: a state image with the technician icon beneath it, beside four text
        /// lines whose first line is hidden.
        /// </summary>
        public static View CreateRequestLayout()
        {
            // Never shown; it keeps KeyLabelText in the visual tree with the visible lines.
            Label textNorbera = new Label() { IsVisible = false };
            textNorbera.SetBinding(Label.TextProperty, "KeyLabelText");

            Label textHoldingNorberaHeader = new Label { Style = StyleContainer.ZenvarelLabelDetailPageBold, FontSize = 14 };
            textHoldingNorberaHeader.SetBinding(Label.TextProperty, "StateDescription");

            Label textHoldingNorberaDescription = new Label { Style = StyleContainer.ZenvarelLabelDetailPage, FontSize = 12 };
            textHoldingNorberaDescription.SetBinding(Label.TextProperty, "ContactName");

            Label textHoldingStartTime = new Label { Style = StyleContainer.ZenvarelLabelDetailPage, FontSize = 12 };
            textHoldingStartTime.SetBinding(Label.TextProperty, "StartTime");

            Image stateImage = new Image { Style = StyleContainer.ZenvarelImageOverview, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = 30, HeightRequest = 30};
            stateImage.SetBinding(Image.SourceProperty, "StateImage");

            Image onlineIcon = new Image { Style = StyleContainer.ZenvarelImageOverview, IsVisible = false, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = 30, HeightRequest = 30, Source = ImageSource.FromFile(ResourceContainer.AppResources["State.Technican.Blue"].ToString()) };
            // The binding path is TechnicanOn here, while the overlay uses TechnicanConnected and
            // the request list uses IsTechnicanConnected, so each item type must expose the name
            // its layout asks for; a wrong string is not caught at compile time.
            onlineIcon.SetBinding(Image.IsVisibleProperty, "TechnicanOn", BindingMode.TwoWay);

            StackLayout stateIconLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            stateIconLayout.Children.Add(stateImage);
            stateIconLayout.Children.Add(onlineIcon);
            stateIconLayout.Margin = new Thickness(1,0,0,0);

            // MinimumHeightRequest rather than HeightRequest lets this block grow past 90 when the
            // bound texts wrap.
            StackLayout textHolder = new StackLayout()
            {
                MinimumHeightRequest = 90,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            textHolder.Children.Add(textNorbera);
            textHolder.Children.Add(textHoldingNorberaHeader);
            textHolder.Children.Add(textHoldingNorberaDescription);
            textHolder.Children.Add(textHoldingStartTime);


            StackLayout parentDescriptionLayout = new StackLayout()
            {
                Margin = new Thickness(5, 0, 0, 5),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                Orientation = StackOrientation.Horizontal,
                MinimumHeightRequest = 90,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            parentDescriptionLayout.Children.Add(stateIconLayout);
            parentDescriptionLayout.Children.Add(textHolder);

            return parentDescriptionLayout;

        }

        /// <summary>
        /// Comment list item: a request icon from RequestIcon beside a fixed 70-high block with the
        /// Data text, the User line and DateTimeValue.
        /// </summary>
        public static View CreateCommentsListLayout()
        {
            // Description Layout
            Label textLogHeader = new Label { Style = StyleContainer.ZenvarelLabelDetailPageBold, VerticalOptions = LayoutOptions.StartAndExpand, FontSize = 14 };
            textLogHeader.SetBinding(Label.TextProperty, "Data");
            Label textLogDescription = new Label { Style = StyleContainer.ZenvarelLabelDetailPage, FontSize = 12 };
            textLogDescription.SetBinding(Label.TextProperty, "User");
            Label textDateTime = new Label { Style = StyleContainer.ZenvarelLabelDetailPage, Margin = new Thickness(0, 0, 0, 3), FontSize = 12 };
            textDateTime.SetBinding(Label.TextProperty, "DateTimeValue");

            Image requestIcon = new Image { Style = StyleContainer.ZenvarelImageOverview, Margin = new Thickness(5, 0, 0, 0), VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 30, HeightRequest = 30 };
            requestIcon.SetBinding(Image.SourceProperty, "RequestIcon");

            StackLayout textHolder = new StackLayout()
            {
                HeightRequest = 70,
                Margin = new Thickness(5, 2, 0, 3),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            textHolder.Children.Add(textLogHeader);
            textHolder.Children.Add(textLogDescription);
            textHolder.Children.Add(textDateTime);

            StackLayout parentDescriptionLayout = new StackLayout()
            {
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            parentDescriptionLayout.Children.Add(requestIcon);
            parentDescriptionLayout.Children.Add(textHolder);

            return parentDescriptionLayout;
        }

        /// <summary>
        /// Request overview item: a 90-high state column next to a 90-high text column of node
        /// name, device name, type and id, inside a 120-high row.
        /// </summary>
        public static View CreateRequestListLayout()
        {
            // Description Layout
            Label textName = new Label { Style = StyleContainer.ZenvarelLabelDetailPageBold, Margin = new Thickness(0, 5, 0, 0), FontSize = 14, TextColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"] };
            textName.SetBinding(Label.TextProperty, "NodeName");
            Label textCategory = new Label { Style = StyleContainer.ZenvarelLabelDetailPageBold, FontSize = 14 };
            textCategory.SetBinding(Label.TextProperty, "DeviceName");
            // The -3 top margin pulls the smaller type and id lines closer to the line above.
            Label textType = new Label { Style = StyleContainer.ZenvarelLabelDetailPage, Margin = new Thickness(0, -3, 0, 0), FontSize = 12 };
            textType.SetBinding(Label.TextProperty, "DeviceType");
            Label textDevice = new Label { Style = StyleContainer.ZenvarelLabelDetailPage, Margin = new Thickness(0, -3, 0, 0), FontSize = 12 };
            textDevice.SetBinding(Label.TextProperty, "DeviceId");

           

            Image stateImage = new Image { Style = StyleContainer.ZenvarelImageOverview, Margin = new Thickness(0, 0, 0, 0), VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 30, HeightRequest = 30 };
            stateImage.SetBinding(Image.SourceProperty, "StateImage");

            Image onlineIcon = new Image { Style = StyleContainer.ZenvarelImageOverview, Margin = new Thickness(0, 0, 0, 0), VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 30, HeightRequest = 30, Source = ImageSource.FromFile(ResourceContainer.AppResources["State.Technican.Blue"].ToString()) };
            // Only visibility is bound; the source is always the blue technician image from
            // resources.
            onlineIcon.SetBinding(Image.IsVisibleProperty, "IsTechnicanConnected");

            StackLayout stateIconLayout = new StackLayout()
            {
                HeightRequest = 90,
                Margin = new Thickness(1,0,0,0),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            stateIconLayout.Children.Add(stateImage);
            stateIconLayout.Children.Add(onlineIcon);

            StackLayout textHolder = new StackLayout()
            {
                HeightRequest = 90,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            textHolder.Children.Add(textName);
            textHolder.Children.Add(textCategory);
            textHolder.Children.Add(textType);
            textHolder.Children.Add(textDevice);

            StackLayout parentDescriptionLayout = new StackLayout()
            {
                BackgroundColor = (Color)ResourceContainer.AppResources["Transparent"],
                Margin = new Thickness(5, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 120,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            parentDescriptionLayout.Children.Add(stateIconLayout);
            parentDescriptionLayout.Children.Add(textHolder);

            return parentDescriptionLayout;
        }

        /// <summary>
        /// Raises Tab1Clicked with the sender and arguments from the tap; with no subscribers the
        /// null-conditional call does nothing. The two methods below do the same for tabs 2 and 3.
        /// </summary>
        public static void OnTab1Clicked(object sender, System.EventArgs e)
        {
            Tab1Clicked?.Invoke(sender, e);
        }

        public static void OnTab2Clicked(object sender, System.EventArgs e)
        {
            Tab2Clicked?.Invoke(sender, e);
        }

        public static void OnTab3Clicked(object sender, System.EventArgs e)
        {
            Tab3Clicked?.Invoke(sender, e);
        }
    }
}
