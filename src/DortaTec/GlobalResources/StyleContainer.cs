/*
 * Builds the app's Xamarin.Forms Style objects for buttons, pickers, entries, editors, labels,
 * images, list and grid views, grids, stack layouts and frames, each exposed as a static read-only
 * property. Every getter builds a new Style and fills its Setters list, so each read returns an
 * independent object that a caller can change without affecting other readers. Font and colour
 * values are looked up by key in ResourceContainer.AppResources on each read, so those resources
 * must be loaded before any style that uses them is requested. A few getters start from another
 * getter's result and edit its setters in place, and several read App.ScreenWidth, Device.Idiom or
 * Device.RuntimePlatform, so their values reflect the device at the moment of the call.
 */
using System.Linq;
using DortaTec.Controls;
using Xamarin.Forms;

namespace DortaTec.GlobalResources
{
    /// <summary>
    /// Style container
    /// </summary>
    public static class StyleContainer
    {
        /// <summary>
        /// Styles a Button with the company font, a Grey20 fill, a Green border and Black 16-point
        /// text. End on both axes, with no Expand, keeps the button at its requested 150 by 40
        /// units and places it at the bottom and trailing edge of the space its parent gives it.
        /// </summary>
        public static Style ZenvarelButton
        {
            get
            {
                Style zenvarelButton = new Style(typeof(Button));
                // The font entry is turned into text with ToString, while colour entries below are
                // cast to Color; if a colour key holds any other type, the cast throws
                // InvalidCastException when this getter runs, not later when the style is applied.
                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGrey20"]
                });

                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.BorderColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGreen"]
                });

                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });

                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.FontSizeProperty,
                    Value = 16
                });
                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.HeightRequestProperty,
                    Value = 40
                });
                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.WidthRequestProperty,
                    Value = 150,
                });


                // End without Expand means the button takes no spare room from a StackLayout; it
                // only aligns inside the slot it is given.
                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.VerticalOptionsProperty,
                    Value = LayoutOptions.End
                });
                zenvarelButton.Setters.Add(new Setter
                {
                    Property = Button.HorizontalOptionsProperty,
                    Value = LayoutOptions.End
                });

                return zenvarelButton;
            }
        }

        /// <summary>
        /// Styles a Picker with the company font, a White fill, Black 14-point text and a Grey20
        /// title colour. A 10-unit margin on all four sides separates it from neighbouring views.
        /// </summary>
        public static Style ZenvarelPicker
		{
			get
			{
                Style zenvarelPicker = new Style(typeof(Picker));
                zenvarelPicker.Setters.Add(new Setter
                {
                    Property = Picker.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                zenvarelPicker.Setters.Add(new Setter
				{
					Property = Picker.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
                });
                zenvarelPicker.Setters.Add(new Setter
				{
					Property = Picker.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                // TitleColor colours the Title prompt the picker shows, kept apart from the Black
                // TextColor used for the chosen item.
                zenvarelPicker.Setters.Add(new Setter
				{
					Property = Picker.TitleColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGrey20"]
                });
                zenvarelPicker.Setters.Add(new Setter
				{
					Property = Picker.FontSizeProperty,
					Value = 14
				});

                zenvarelPicker.Setters.Add(new Setter
                {
                    Property = Picker.MarginProperty,
                    Value = new Thickness(10, 10, 10, 10)
                });

                zenvarelPicker.Setters.Add(new Setter
				{
					Property = Picker.VerticalOptionsProperty,
					Value = LayoutOptions.CenterAndExpand
				});
                // FillAndExpand asks a parent StackLayout for leftover width and stretches the
                // picker across it, while the CenterAndExpand setter above lets it claim spare
                // height and centre within it.
                zenvarelPicker.Setters.Add(new Setter
                {
                    Property = Picker.HorizontalOptionsProperty,
                    Value = LayoutOptions.FillAndExpand
                });

                return zenvarelPicker;
			}
		}
        /// <summary>
        /// Base entry style. ZenvarelLoginEntry starts from it and changes the first setter by
        /// index, so reordering these setters changes what the login entry gets.
        /// </summary>
        public static Style ZenvarelEntry
        {
            get
            {
                Style zenvarelEntry = new Style(typeof(Entry));

                // Setter order in this list is relied on: the BackgroundColor setter added next
                // sits at index 1, which is the slot ZenvarelLoginEntry overwrites.
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]

                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]

                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.FontSizeProperty,
                    Value = 16
                });

                // Centred text, the 200-unit width request and the 20-unit side margins give a
                // narrow field in the middle of its row; the two CenterAndExpand setters at the
                // end centre the box itself and let it take spare space.
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Center
                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.MarginProperty,
                    Value = new Thickness(20, 0, 20, 0)
                });
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.WidthRequestProperty,
                    Value = 200
                });
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.HorizontalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });

                return zenvarelEntry;
            }
        }

        /// <summary>
        /// Entry for request forms with the base colours and font but 14-point, start-aligned text.
        /// Fill across the width, with 20-unit side margins, replaces the fixed 200-unit width of
        /// ZenvarelEntry, so this entry spans the space left after the margins.
        /// </summary>
        public static Style ZenvarelRequestEntry
        {
            get
            {
                Style zenvarelRequestEntry = new Style(typeof(Entry));

                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.FontSizeProperty,
                    Value = 14
                });
                // Start alignment places typed text at the leading edge, where ZenvarelEntry
                // centres it.
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start

                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.MarginProperty,
                    Value = new Thickness(20, 0, 20, 0)
                });

                // Center without Expand keeps the entry at its own height in the middle of its
                // slot instead of claiming extra vertical space from a StackLayout.
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });

                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Entry.HorizontalOptionsProperty,
                    Value = LayoutOptions.Fill
                });

                return zenvarelRequestEntry;

            }
        }

        /// <summary>
        /// Builds a style for the multi-line Editor control (the local keeps the name
        /// zenvarelRequestEntry) with the same White fill, Black text and company font as
        /// ZenvarelRequestEntry, but 12-point text and only a 5-unit left margin.
        /// </summary>
        public static Style ZenvarelRequestEditor
        {
            get
            {
                Style zenvarelRequestEntry = new Style(typeof(Editor));

                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.FontSizeProperty,
                    Value = 12
                });

                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.MarginProperty,
                    Value = new Thickness(5, 0, 0, 0)
                });

                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });

                // FillAndExpand stretches the editor across the width, while the CenterAndExpand
                // setter above lets it claim spare height and centre within it.
                zenvarelRequestEntry.Setters.Add(new Setter
                {
                    Property = Editor.HorizontalOptionsProperty,
                    Value = LayoutOptions.FillAndExpand
                });


                return zenvarelRequestEntry;

            }
        }

        /// <summary>
        /// Entry for profile pages. Its 15/20 side margins match ZenvarelProfileLabel, so the label
        /// and its value line up.
        /// </summary>
        public static Style ZenvarelProfileEntry
        {
            get
            {
                Style zenvarelEntry = new Style(typeof(Entry));

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                // WidthRequest 250 is wider than the 200 of ZenvarelEntry; like every size request
                // in this class, it is a preference the parent layout may adjust.
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.WidthRequestProperty,
                    Value = 250
                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.FontSizeProperty,
                    Value = 16
                });

                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start

                });
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.MarginProperty,
                    Value = new Thickness(15, 0, 20, 0)
                });

                // Start vertically, with no Expand, keeps the entry at the top of its slot and at
                // its own height.
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.VerticalOptionsProperty,
                    Value = LayoutOptions.Start
                });
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.HorizontalOptionsProperty,
                    Value = LayoutOptions.FillAndExpand
                });

                return zenvarelEntry;
            }
        }

        /// <summary>
        /// Green bold caption that sits above a profile value, using the same side margins as
        /// ZenvarelProfileEntry.
        /// </summary>
        public static Style ZenvarelProfileLabel
        {
            get
            {
                Style stProfileLabel = new Style(typeof(Label));

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(15, 0, 20, 0)
                });

                // A 10-point bold caption in the Green resource colour over a transparent
                // background, so whatever is behind the label shows through.
                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 10
                });

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.FontAttributesProperty,
                    Value = FontAttributes.Bold
                });

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGreen"]
                });

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });

                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });

                // StartAndExpand lets the caption claim spare width while keeping its text at the
                // leading edge.
                stProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand
                });

                return stProfileLabel;

            }

        }

        /// <summary>
        /// Caption like ZenvarelProfileLabel (10-point, bold, Green, transparent) whose offsets
        /// depend on the platform. It also asks for a 200-unit width and centres vertically in an
        /// expanding slot.
        /// </summary>
        public static Style ZenvarelRequestProfileLabel
        {
            get
            {
                // Both offsets start at 5, so any platform that is neither iOS nor Android ends up
                // with the same values as iOS.
                var margin = 5;
                var bottomMargin = 5;

                // Device.RuntimePlatform is read each time the getter runs; Android yields margin
                // 10 and bottomMargin -5, iOS yields 5 and 5.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        margin = 5;
                        bottomMargin = 5;
                        break;
                    case Device.Android:
                        margin = 10;
                        bottomMargin = -5;
                        break;
                }

                Style stRequestProfileLabel = new Style(typeof(Label));

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 10
                });

                // Thickness takes left, top, right, bottom, so margin goes on the left and
                // bottomMargin fills the top slot: on Android the caption is indented 10 and
                // pulled up 5 units, on iOS indented 5 and pushed down 5.
                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(margin, bottomMargin, 0, 0)
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.FontAttributesProperty,
                    Value = FontAttributes.Bold
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGreen"]
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.WidthRequestProperty,
                    Value = 200
                });

                stRequestProfileLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand
                });

                return stRequestProfileLabel;

            }

        }

        /// <summary>
        /// 8-point caption in the company font with 20-unit side margins. The -5 top and bottom
        /// margins let views above and below overlap its box by up to 5 units, and it sets no
        /// TextColor, so the Label default colour applies.
        /// </summary>
        public static Style ZenvarelRequestLabel
        {
            get
            {
                Style zenvarelLabel = new Style(typeof(Label));

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 8
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(20, -5, 20, -5)
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand
                });


                return zenvarelLabel;

            }

        }

        /// <summary>
        /// Reuses ZenvarelEntry. Because that getter returns a fresh Style each time, the changes
        /// below stay local to this login entry.
        /// </summary>
        public static Style ZenvarelLoginEntry
        {
            get
            {
                Style zenvarelEntry = ZenvarelEntry;

                // Index 1 holds the BackgroundColor setter that ZenvarelEntry adds second;
                // assigning through the indexer replaces it in place, so the count stays at nine
                // until the IsPassword setter is added as the tenth.
                zenvarelEntry.Setters[1] = new Setter
                {
                    Property = Entry.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
                };

                // IsPassword true makes the entry hide the characters typed into it.
                zenvarelEntry.Setters.Add(new Setter
                {
                    Property = Entry.IsPasswordProperty,
                    Value = true
                });

                return zenvarelEntry;
            }
        }

        /// <summary>
        /// Black 16-point label used in menus. ZenvarelLabelDetailPage derives from it.
        /// </summary>
        public static Style ZenvarelLabelMenuBlack
        {
            get
            {
                Style style = new Style(typeof(Label));
                // FontSize comes first here, unlike most styles in this class;
                // ZenvarelLabelDetailPage finds its setter by property, not by index, so this
                // order does not affect it.
                style.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 16
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand

                });
                // ZenvarelLabelDetailPage searches for this HorizontalOptions setter; if it were
                // removed that lookup would find no match, and First throws
                // InvalidOperationException on an empty sequence.
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand

                });

                return style;
            }

        }

        /// <summary>
        /// Starts from a fresh copy of ZenvarelLabelMenuBlack and only rewrites its horizontal
        /// layout setter.
        /// </summary>
        public static Style ZenvarelLabelDetailPage
        {
            get
            {
                Style stLabelDetailPage = ZenvarelLabelMenuBlack;

                // Label.HorizontalOptionsProperty is the same property object as
                // View.HorizontalOptionsProperty, so this finds the setter added in
                // ZenvarelLabelMenuBlack.
                Setter horizontalOptionsSetter = stLabelDetailPage.Setters.Where(e => e.Property == View.HorizontalOptionsProperty).First();

                if (horizontalOptionsSetter != null)
                {
                    horizontalOptionsSetter.Value = LayoutOptions.StartAndExpand;
                }

                return stLabelDetailPage;
            }
        }

        /// <summary>
        /// Bold, black, centred label for a value on a detail page. The font size is chosen on each
        /// read: App.ScreenWidth below 350 gives 10, otherwise 14. A width of 320 gives 10, while
        /// exactly 350 keeps 14 because the comparison is strict.
        /// </summary>
        public static Style ZenvarelDetailValue
        {
            get
            {
                var fontsize = 14;

                if (App.ScreenWidth < 350)
                {
                    fontsize = 10;
                }

                Style stDetailValues = new Style(typeof(Label));

                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = fontsize
                });
                // Bold marks the value; ZenvarelDetailLabel gives the matching caption in grey,
                // without bold.
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.FontAttributesProperty,
                    Value = FontAttributes.Bold
                });
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                // Text and view are both centred horizontally, and StartAndExpand vertically puts
                // the label at the top of any extra height it is given.
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Center
                });
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand

                });
                stDetailValues.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand

                });
                return stDetailValues;
            }
        }

        /// <summary>
        /// Grey caption paired with ZenvarelDetailValue. It uses the same 350 threshold, so both
        /// switch to the smaller size together (12 to 9).
        /// </summary>
        public static Style ZenvarelDetailLabel
        {
            get
            {
                // Starts at 12 and drops to 9 under the same strict width test: 349 gives 9, 350
                // keeps 12.
                var fontsize = 12;

                if (App.ScreenWidth < 350)
                {
                    fontsize = 9;
                }

                Style stDetailLabel = new Style(typeof(Label));

                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = fontsize
                });
                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                // Grey47 text sets the caption apart from the black, bold value.
                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGrey47"]
                });
                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Center
                });
                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand

                });
                stDetailLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand

                });
                return stDetailLabel;
            }
        }

        /// <summary>
        /// 10-point Grey47 centred text in the company font. No VerticalOptions setter is added, so
        /// the view default of Fill applies and the text sits within whatever height the parent
        /// gives it.
        /// </summary>
        public static Style ZenvarelLabelButtonText
        {
            get
            {
                Style stLabelButtonText = new Style(typeof(Label));

                stLabelButtonText.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 10
                });
                stLabelButtonText.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });
                stLabelButtonText.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGrey47"]
                });
                stLabelButtonText.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                stLabelButtonText.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Center
                });
                stLabelButtonText.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });
                return stLabelButtonText;
            }
        }

        /// <summary>
        /// 18-point bold black label, start-aligned and centred vertically. It sets no FontFamily,
        /// so it renders in the platform's default font rather than the company font used by most
        /// label styles here.
        /// </summary>
        public static Style ZenvarelLabelDetailPageBold
        {
            get
            {
                Style stLabelDetailPage = new Style(typeof(Label));

                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 18
                });
                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.FontAttributesProperty,
                    Value = FontAttributes.Bold
                });
                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });
                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand

                });
                stLabelDetailPage.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand

                });

                return stLabelDetailPage;
            }

        }

        /// <summary>
        /// Bold 18-point black heading on a Grey20 band with centred text. It sets no FontFamily
        /// either, so the platform font applies.
        /// </summary>
        public static Style ZenvarelLabelSettings
        {
            get
            {
                Style zenvarelLabel = new Style(typeof(Label));

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 18
                });

                // Thickness(0, 20, 10, 20) spaces the heading 20 units from the rows above and
                // below it and 10 from the right, with no left inset.
                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(0, 20, 10, 20)
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.FontAttributesProperty,
                    Value = FontAttributes.Bold
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });

                // Grey20 is the same resource colour as the ZenvarelButton fill.
                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELGrey20"]
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Center
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });

                zenvarelLabel.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand
                });

                return zenvarelLabel;

            }

        }

        /// <summary>
        /// 12-point text in the White resource colour on a transparent background, so it is only
        /// readable over a non-white surface. It has no FontFamily setter.
        /// </summary>
        public static Style ZenvarelLabelMenuWhite
        {
            get
            {
                Style style = new Style(typeof(Label));

                style.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 12
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });
                // Center vertically and Start horizontally, both without Expand, keep the label at
                // its natural size.
                style.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.Center

                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.Start

                });

                return style;
            }

        }

        /// <summary>
        /// 12-point black label with a 10-unit left margin and no FontFamily setter. Start on both
        /// axes keeps it at natural size at the top-left of its slot. ZenvarelLabelOverviewBold
        /// starts from this style.
        /// </summary>
        public static Style ZenvarelLabelOverview
        {
            get
            {
                Style style = new Style(typeof(Label));

                style.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(10, 0, 0, 0)
                });
                // ZenvarelLabelOverviewBold finds this FontSize setter by property and changes its
                // value; without it, that lookup would find no match and First would throw
                // InvalidOperationException.
                style.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 12
                });

                style.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });

                style.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });

                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.Start

                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.Start

                });

                return style;
            }
        }

        /// <summary>
        /// 14-point black label with 10-unit side margins and no FontFamily setter. Fill makes it
        /// span the width, while Center keeps it at its own height in the middle of its slot.
        /// </summary>
        public static Style ZenvarelLabelNewRequest
        {
            get
            {
                Style style = new Style(typeof(Label));

                style.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(10, 0, 10, 0)
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 14
                });

                style.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.Center

                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.Fill

                });

                return style;
            }
        }

        /// <summary>
        /// Error text in the company font, hidden by default. With IsVisible false the label takes
        /// no layout space until code sets IsVisible to true on it, and that local value takes
        /// precedence over this style's setter.
        /// </summary>
        public static Style ZenvarelErrorLabel
        {
            get
            {
                Style style = new Style(typeof(Label));

                style.Setters.Add(new Setter
                {
                    Property = Label.IsVisibleProperty,
                    Value = false
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.MarginProperty,
                    Value = new Thickness(10, 0, 10, 0)
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 12
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                // Text colour comes from the TorleLixRed key, the only resource key in this class
                // outside the ZENVAREL colours and the company font.
                style.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["TorleLixRed"]
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });
                style.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.Center

                });
                style.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.Fill

                });

                return style;
            }
        }

        /// <summary>
        /// Builds on a fresh ZenvarelLabelOverview, then adds bold and raises its 12-point font to
        /// 16.
        /// </summary>
        public static Style ZenvarelLabelOverviewBold
		{
			get
			{
                Style zenvarelLabelOverview = ZenvarelLabelOverview;
                // ZenvarelLabelOverview adds seven setters and none for FontAttributes, so this
                // bold setter is appended as the eighth instead of replacing one.
                zenvarelLabelOverview.Setters.Add(new Setter
				{
					Property = Label.FontAttributesProperty,
					Value = FontAttributes.Bold
				});

				// Finds the FontSize setter that ZenvarelLabelOverview adds. Its value is changed
				// in place, so no second FontSize setter is added.
				Setter overViewLabelBold = zenvarelLabelOverview.Setters.Where(e => e.Property == Label.FontSizeProperty).First();

				if (overViewLabelBold != null)
				{
					overViewLabelBold.Value = 16;
				}

				return zenvarelLabelOverview;
			}
        }

        /// <summary>
        /// 24-point black label in the company font; Start on both axes keeps it at its natural
        /// size at the top-left of its slot.
        /// </summary>
        public static Style ZenvarelLabelDetailFiller
        {
            get
            {
                Style zenvarelLabelDetailFiller = new Style(typeof(Label));

                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
                });

                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.FontSizeProperty,
                    Value = 24
                });
                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
                });
                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.BackgroundColorProperty,
                    Value = Color.Transparent
                });

                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.HorizontalTextAlignmentProperty,
                    Value = TextAlignment.Start
                });

                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.VerticalOptionsProperty,
                    Value = LayoutOptions.Start

                });
                zenvarelLabelDetailFiller.Setters.Add(new Setter
                {
                    Property = Label.HorizontalOptionsProperty,
                    Value = LayoutOptions.Start

                });

                return zenvarelLabelDetailFiller;
            }
        }

        /// <summary>
        /// Image asking for 75 by 75 with a 10-unit left and 1-unit bottom margin. AspectFit scales
        /// the picture to fit inside that box with its proportions kept, which can leave empty
        /// bands on two sides.
        /// </summary>
        public static Style ZenvarelImageOverview
        {
            get
            {
                Style zenvarelImageOverview = new Style(typeof(Image));

                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.MarginProperty,
                    Value = new Thickness(10, 0, 0, 1)
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.AspectProperty,
                    Value = Aspect.AspectFit
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.VerticalOptionsProperty,
                    Value = LayoutOptions.Start
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.HorizontalOptionsProperty,
                    Value = LayoutOptions.Start
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.HeightRequestProperty,
                    Value = 75
                });
                zenvarelImageOverview.Setters.Add(new Setter
				{
					Property = Image.WidthRequestProperty,
					Value = 75
				});

                return zenvarelImageOverview;
            }
        }

        /// <summary>
        /// Larger 175 by 175 AspectFit image with no margin. It is centred horizontally and placed
        /// at the top, and both Expand options let it claim spare space in a StackLayout.
        /// </summary>
        public static Style ZenvarelBigImageOverview
        {
            get
            {
                Style zenvarelImageOverview = new Style(typeof(Image));

                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.AspectProperty,
                    Value = Aspect.AspectFit
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.VerticalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.HorizontalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.HeightRequestProperty,
                    Value = 175
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.WidthRequestProperty,
                    Value = 175
                });

                return zenvarelImageOverview;
            }
        }

        /// <summary>
        /// Only a 25-unit height is requested, so with AspectFit the drawn width follows from the
        /// image's own proportions. The 15-unit left margin matches the left margin of
        /// ZenvarelProfileEntry and ZenvarelProfileLabel, and 25 units are kept free below.
        /// </summary>
        public static Style ZenvarelProfileLineImage
        {
            get
            {
                Style stProfileLineImage = new Style(typeof(Image));

                stProfileLineImage.Setters.Add(new Setter
                {
                    Property = Image.AspectProperty,
                    Value = Aspect.AspectFit
                });
                stProfileLineImage.Setters.Add(new Setter
                {
                    Property = Image.MarginProperty,
                    Value = new Thickness(15, 0, 0, 25)
                });
                stProfileLineImage.Setters.Add(new Setter
                {
                    Property = Image.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                stProfileLineImage.Setters.Add(new Setter
                {
                    Property = Image.HorizontalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                stProfileLineImage.Setters.Add(new Setter
                {
                    Property = Image.HeightRequestProperty,
                    Value = 25
                });

                return stProfileLineImage;
            }
        }

        /// <summary>
        /// 75 by 75 AspectFit image centred on both axes. The -5 left margin shifts it 5 units past
        /// the left edge of its slot, with 5 units on the other three sides.
        /// </summary>
        public static Style ZenvarelDetailPageImage
        {
            get
            {
                Style zenvarelImageOverview = new Style(typeof(Image));

                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.AspectProperty,
                    Value = Aspect.AspectFit
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.MarginProperty,
                    Value = new Thickness(-5, 5, 5, 5)
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.HorizontalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.HeightRequestProperty,
                    Value = 75
                });
                zenvarelImageOverview.Setters.Add(new Setter
                {
                    Property = Image.WidthRequestProperty,
                    Value = 75
                });

                return zenvarelImageOverview;
            }
        }

        /// <summary>
        /// Small 15 by 15 AspectFit icon fixed at the top-left of its slot, with no margin or
        /// Expand.
        /// </summary>
        public static Style ZenvarelIconOverview
        {
            get
            {
                Style zenvarelIconOverview = new Style(typeof(Image));

                zenvarelIconOverview.Setters.Add(new Setter
                {
                    Property = Image.AspectProperty,
                    Value = Aspect.AspectFit
                });
                zenvarelIconOverview.Setters.Add(new Setter
                {
                    Property = Image.VerticalOptionsProperty,
                    Value = LayoutOptions.Start
                });
                zenvarelIconOverview.Setters.Add(new Setter
				{
					Property = Image.HorizontalOptionsProperty,
					Value = LayoutOptions.Start
				});
				zenvarelIconOverview.Setters.Add(new Setter
                {
                    Property = Image.WidthRequestProperty,
                    Value = 15
                });
                zenvarelIconOverview.Setters.Add(new Setter
                {
                    Property = Image.HeightRequestProperty,
                    Value = 15
                });

                return zenvarelIconOverview;
            }
        }

        /// <summary>
        /// 30 by 30 AspectFit icon with an explicit zero margin, centred on both axes and allowed
        /// to claim spare space.
        /// </summary>
        public static Style ZenvarelIconDetailview
        {
            get
            {
                Style zenvarelIconDetailview = new Style(typeof(Image));

                zenvarelIconDetailview.Setters.Add(new Setter
                {
                    Property = Image.MarginProperty,
                    Value = new Thickness(0, 0, 0, 0)
                });
                zenvarelIconDetailview.Setters.Add(new Setter
                {
                    Property = Image.AspectProperty,
                    Value = Aspect.AspectFit
                });
                zenvarelIconDetailview.Setters.Add(new Setter
                {
                    Property = Image.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand

                });
                zenvarelIconDetailview.Setters.Add(new Setter
                {
                    Property = Image.HorizontalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand

                });
                zenvarelIconDetailview.Setters.Add(new Setter
                {
                    Property = Image.WidthRequestProperty,
                    Value = 30
                });
                zenvarelIconDetailview.Setters.Add(new Setter
                {
                    Property = Image.HeightRequestProperty,
                    Value = 30
                });



                return zenvarelIconDetailview;
            }
        }

        /// <summary>
        /// Style for GridView with grouping and uneven rows switched on, 80-unit rows, a 1-unit
        /// margin and centred placement. Its minimum item width is computed from the device at the
        /// moment the style is read.
        /// </summary>
        public static Style ZenvarelGridView
        {
            get
            {
                // Tablets and every other idiom that is not Phone keep 400; on a phone the width
                // starts at the screen width minus 5.
                int minItemWidth = 400;

                if (Device.Idiom == TargetIdiom.Phone)
                {
                    minItemWidth = App.ScreenWidth - 5;
                }

                // Caps the result at 400: a phone with App.ScreenWidth 360 gets 355, one with 500
                // gets 495, which is then lowered to 400.
                if (minItemWidth > 400)
                {
                    minItemWidth = 400;
                }
                Style zenvarelGridView = new Style(typeof(GridView));

                // Row height 80 matches the 80-unit row and height request of
                // ZenvarelGridOverview.
                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = ListView.RowHeightProperty,
                    Value = 80
                });

                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = Image.MarginProperty,
                    Value = new Thickness(1, 1, 1, 1)
                });

                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = GridView.MinItemWidthProperty,
                    Value = minItemWidth
                });

                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = ListView.IsGroupingEnabledProperty,
                    Value = true
                });

                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = View.HorizontalOptionsProperty,
                    Value = LayoutOptions.Center

                });
                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = View.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = ListView.HasUnevenRowsProperty,
                    Value = true
                });

                return zenvarelGridView;
            }
        }

        /// <summary>
        /// ListView style with 90-unit rows, grouping and uneven rows switched on, centred
        /// placement, and a minimum width tied to the screen.
        /// </summary>
        public static Style ZenvarelListView
		{
			get
			{
                // Unlike ZenvarelGridView there is no idiom test and no cap: a 375-wide screen
                // asks for 370 and a 1024-wide one for 1019.
                int minItemWidth = App.ScreenWidth - 5;

                Style zenvarelGridView = new Style(typeof(ListView));

				zenvarelGridView.Setters.Add(new Setter
				{
					Property = ListView.RowHeightProperty,
					Value = 90
				});

                zenvarelGridView.Setters.Add(new Setter
                {
                    Property = VisualElement.MinimumWidthRequestProperty,
                    Value = minItemWidth
                });

                zenvarelGridView.Setters.Add(new Setter
				{
					Property = ListView.IsGroupingEnabledProperty,
					Value = true
				});

				zenvarelGridView.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.Center

				});
				zenvarelGridView.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.Center
				});
				zenvarelGridView.Setters.Add(new Setter
				{
					Property = ListView.HasUnevenRowsProperty,
					Value = true
				});

				return zenvarelGridView;
			}
		}

		/// <summary>
		/// Flat ListView for requests: grouping off, uneven rows on, and FillAndExpand on both axes
		/// so it takes all the space its parent offers. It asks for a minimum height of 100.
		/// </summary>
		public static Style ZenvarelRequestsListView
		{
			get
			{
				Style zenvarelRequestsListView = new Style(typeof(ListView));

				zenvarelRequestsListView.Setters.Add(new Setter
				{
					Property = VisualElement.MinimumHeightRequestProperty,
					Value = 100
				});

				zenvarelRequestsListView.Setters.Add(new Setter
				{
					Property = ListView.IsGroupingEnabledProperty,
					Value = false
				});

				zenvarelRequestsListView.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.FillAndExpand

				});
				zenvarelRequestsListView.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.FillAndExpand
				});
				zenvarelRequestsListView.Setters.Add(new Setter
				{
					Property = ListView.HasUnevenRowsProperty,
					Value = true
				});

				return zenvarelRequestsListView;
			}
        }

        /// <summary>
        /// Grid for one overview row: a single 80-unit row and four columns with no spacing, the
        /// column widths depending on the screen width when the style is read.
        /// </summary>
        public static Style ZenvarelGridOverview
		{
			get
			{
				// leftRowWidth is the screen width minus 130 with a floor of 280: 375 gives 245,
				// which is raised to 280, while 800 gives 670.
				int leftRowWidth = App.ScreenWidth - 130;
				int rightBarWidth = 60;

                if (leftRowWidth < 280)
                {
                    leftRowWidth = 280;
                }

				Style stGridOverview = new Style(typeof(Grid));

				stGridOverview.Setters.Add(new Setter
				{
					Property = Grid.ColumnSpacingProperty,
					Value = 0
				});
				stGridOverview.Setters.Add(new Setter
				{
					Property = Grid.RowSpacingProperty,
					Value = 0
				});
				stGridOverview.Setters.Add(new Setter
				{
					Property = VisualElement.HeightRequestProperty,
					Value = 80
				});
				// The single 80-unit row matches the 80-unit HeightRequest set just above.
				stGridOverview.Setters.Add(new Setter
				{
					Property = Grid.RowDefinitionsProperty,
					Value = new RowDefinitionCollection
					{
						new RowDefinition
						{
							Height = new GridLength(80)
						}
					}
				});
				// Columns are 60 fixed, one star column, rightBarWidth (60) fixed, and 0. Since
				// there is only one star column, it takes all the width left after the two 60-unit
				// columns, whatever its weight.
				stGridOverview.Setters.Add(new Setter
				{
					Property = Grid.ColumnDefinitionsProperty,
					Value = new ColumnDefinitionCollection
					{
						new ColumnDefinition
						{
							// Assigning a number to Width uses GridLength's implicit conversion
							// from double, which gives an absolute-width column.
							Width = 60
						},
						new ColumnDefinition
						{
							Width = new GridLength(leftRowWidth, GridUnitType.Star)
						},
						new ColumnDefinition
						{
							Width = rightBarWidth
						},
                        new ColumnDefinition
                        {
                            Width = 0
                        }
					}
				});

				return stGridOverview;
			}
        }

        /// <summary>
        /// Grid for a group header: a 40-unit row matching its 40-unit HeightRequest, a 40-unit
        /// fixed first column and a star column that takes the rest of the width, with no spacing.
        /// </summary>
        public static Style ZenvarelGroupGrid
        {
            get
            {
                Style stGroupGrid = new Style(typeof(Grid));

                stGroupGrid.Setters.Add(new Setter
                {
                    Property = Grid.ColumnSpacingProperty,
                    Value = 0
                });
                stGroupGrid.Setters.Add(new Setter
                {
                    Property = Grid.RowSpacingProperty,
                    Value = 0
                });

                stGroupGrid.Setters.Add(new Setter
                {
                    Property = VisualElement.HeightRequestProperty,
                    Value = 40
                });

                stGroupGrid.Setters.Add(new Setter
                {
                    Property = View.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                stGroupGrid.Setters.Add(new Setter
                {
                    Property = Grid.RowDefinitionsProperty,
                    Value = new RowDefinitionCollection
                    {
                        new RowDefinition
                        {
                            Height = new GridLength(40)
                        }
                    }
                });

                stGroupGrid.Setters.Add(new Setter
                {
                    Property = Grid.ColumnDefinitionsProperty,
                    Value = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(40)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(200, GridUnitType.Star)
                        }
                    }
                });

                return stGroupGrid;
            }
        }

        /// <summary>
        /// Grid for one request row that fills the width and centres vertically, with a 35-unit
        /// fixed column followed by a star column for the rest, with no spacing.
        /// </summary>
        public static Style ZenvarelRequestGrid
		{
			get
			{
                Style stRequestGrid = new Style(typeof(Grid));


                stRequestGrid.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.FillAndExpand
				});
                stRequestGrid.Setters.Add(new Setter
                {
                    Property = View.VerticalOptionsProperty,
                    Value = LayoutOptions.Center
                });
                stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.ColumnSpacingProperty,
					Value = 0
				});
				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.RowSpacingProperty,
					Value = 0
				});
				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.RowDefinitionsProperty,
					Value = new RowDefinitionCollection
					{
						new RowDefinition
						{
							// With the Auto unit the row is sized to its content rather than to a
							// fixed height.
							Height = new GridLength(80,GridUnitType.Auto)
						}
					}
				});

				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.ColumnDefinitionsProperty,
					Value = new ColumnDefinitionCollection
					{
						new ColumnDefinition
						{
                            Width = new GridLength(35)
						},
						new ColumnDefinition
						{
                            Width = new GridLength(200,GridUnitType.Star)
						}
					}
				});

				return stRequestGrid;
			}

        }

        /// <summary>
        /// Grid with a single 120-unit row and one column, matching its 120-unit HeightRequest,
        /// with no spacing; the column weight is computed from the screen width on each read.
        /// </summary>
        public static Style ZenvarelGridAllRequests
		{
			get
			{
                GridLength width;

                // Widths above 20 give a star weight of width minus 20, so 375 gives 355*; at 20
                // or below the weight falls back to 1*, keeping it above zero. As the only column,
                // it takes the full grid width in both cases.
                if (App.ScreenWidth > 20)
                {
                    width = new GridLength(App.ScreenWidth - 20, GridUnitType.Star);

                }
                else
                {
                    width = new GridLength(1, GridUnitType.Star);
                }

				Style stRequestGrid = new Style(typeof(Grid));

				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.ColumnSpacingProperty,
					Value = 0
				});
				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.RowSpacingProperty,
					Value = 0
				});

				stRequestGrid.Setters.Add(new Setter
				{
					Property = VisualElement.HeightRequestProperty,
					Value = 120
				});

				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.RowDefinitionsProperty,
					Value = new RowDefinitionCollection
					{
						new RowDefinition
						{
							Height = new GridLength(120)
						}
					}
				});

				stRequestGrid.Setters.Add(new Setter
				{
					Property = Grid.ColumnDefinitionsProperty,
					Value = new ColumnDefinitionCollection
					{
						new ColumnDefinition
						{
                            Width = width
						}
					}
				});

				return stRequestGrid;
			}

        }

        /// <summary>
        /// Vertical StackLayout with a transparent background and a 10-unit left margin, filling
        /// its parent on both axes without Expand.
        /// </summary>
        public static Style ZenvarelDetailPageLabelStack
		{
			get
			{
				Style stDetailPageLabelStack = new Style(typeof(StackLayout));

				stDetailPageLabelStack.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(10, 0, 0, 0)
				});

				stDetailPageLabelStack.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Transparent
				});

				stDetailPageLabelStack.Setters.Add(new Setter
				{
					Property = StackLayout.OrientationProperty,
					Value = StackOrientation.Vertical
				});
				stDetailPageLabelStack.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.Fill
				});
				stDetailPageLabelStack.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.Fill
				});

				return stDetailPageLabelStack;
			}
        }

        /// <summary>
        /// Vertical StackLayout with a transparent background and a 5-unit left and 10-unit bottom
        /// margin. It fills and expands horizontally but stays vertically centred.
        /// </summary>
        public static Style ZenvarelProfileLabelStack
		{
			get
			{
                Style stProfileLabelStack = new Style(typeof(StackLayout));

				stProfileLabelStack.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(5, 0, 0, 10)
				});

				stProfileLabelStack.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Transparent
				});

				stProfileLabelStack.Setters.Add(new Setter
				{
					Property = StackLayout.OrientationProperty,
					Value = StackOrientation.Vertical
				});
				stProfileLabelStack.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.FillAndExpand
				});
				stProfileLabelStack.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.Center
				});

				return stProfileLabelStack;
			}
        }

        /// <summary>
        /// Horizontal StackLayout placed 10 units below what precedes it. StartAndExpand keeps its
        /// content at the leading edge while it claims spare width, and CenterAndExpand centres it
        /// vertically in spare height.
        /// </summary>
        public static Style ZenvarelProfileStack
		{
            get
            {
                Style stProfileStack = new Style(typeof(StackLayout));

                stProfileStack.Setters.Add(new Setter
                {
                    Property = View.MarginProperty,
                    Value = new Thickness(0, 10, 0, 0)
                });
                stProfileStack.Setters.Add(new Setter
                {
                    Property = StackLayout.OrientationProperty,
                    Value = StackOrientation.Horizontal
                });
                stProfileStack.Setters.Add(new Setter
                {
                    Property = View.HorizontalOptionsProperty,
                    Value = LayoutOptions.StartAndExpand
                });
                stProfileStack.Setters.Add(new Setter
                {
                    Property = View.VerticalOptionsProperty,
                    Value = LayoutOptions.CenterAndExpand
                });

                return stProfileStack;
            }
        }

        /// <summary>
        /// Horizontal StackLayout with a transparent background and 5 units of margin on every
        /// side, filling its parent on both axes.
        /// </summary>
        public static Style ZenvarelDetailPageGroupStack
		{
			get
			{
                Style zenvarelDetailPageGroupStack = new Style(typeof(StackLayout));

                zenvarelDetailPageGroupStack.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(5, 5, 5, 5)
				});
                zenvarelDetailPageGroupStack.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Transparent
				});
                zenvarelDetailPageGroupStack.Setters.Add(new Setter
				{
					Property = StackLayout.OrientationProperty,
					Value = StackOrientation.Horizontal
				});
                zenvarelDetailPageGroupStack.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.Fill
				});
                zenvarelDetailPageGroupStack.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.Fill
				});

				return zenvarelDetailPageGroupStack;
			}
        }

        /// <summary>
        /// Vertical StackLayout asking for a fixed 100 by 60 box. It is centred horizontally,
        /// aligned to the bottom of its slot, and kept 10 units above whatever follows.
        /// </summary>
        public static Style ZenvarelNonIOSIconStack
		{
			get
			{
				Style style = new Style(typeof(StackLayout));

				style.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(0, 0, 0, 10)
				});
				style.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Transparent
				});
				style.Setters.Add(new Setter
				{
					Property = StackLayout.OrientationProperty,
					Value = StackOrientation.Vertical
				});
				style.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.CenterAndExpand
				});
				style.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.End
				});
				style.Setters.Add(new Setter
				{
					Property = VisualElement.HeightRequestProperty,
					Value = 60
				});
				style.Setters.Add(new Setter
				{
					Property = VisualElement.WidthRequestProperty,
					Value = 100
				});
				return style;
			}
		}

        /// <summary>
        /// Frame with a White fill and a Grey47 border. Its -20 side margins stretch it 20 units
        /// past each side of its slot, and 1-unit top and bottom margins keep stacked frames apart.
        /// </summary>
        public static Style ZenvarelDetailPageGroupFrame
		{
			get
			{
                Style stDetailPageGroupFrame = new Style(typeof(Frame));

                stDetailPageGroupFrame.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(-20, 1, -20, 1)
				});
                stDetailPageGroupFrame.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.Fill
				});
                stDetailPageGroupFrame.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.Fill
				});
                stDetailPageGroupFrame.Setters.Add(new Setter
				{
					Property = Frame.BorderColorProperty,
					Value = (Color)ResourceContainer.AppResources["ZENVARELGrey47"]
				});
                stDetailPageGroupFrame.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
				});

				return stDetailPageGroupFrame;
			}
        }

        /// <summary>
        /// Frame with a transparent border and background, so only its padding and content show.
        /// The -10 left margin moves it 10 units past the left edge of its slot.
        /// </summary>
        public static Style ZenvarelDetailScrollFrame
		{
			get
			{
                Style stDetailScrollFrame = new Style(typeof(Frame));

                stDetailScrollFrame.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(-10, 0, 0, 0)
				});
                stDetailScrollFrame.Setters.Add(new Setter
				{
					Property = Frame.BorderColorProperty,
					Value = Color.Transparent
				});
                stDetailScrollFrame.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Transparent
				});

				return stDetailScrollFrame;
			}
        }

        /// <summary>
        /// Large 48-point black caption in the company font, centred horizontally, with 40 units of
        /// space above and below and 1 unit at each side. StartAndExpand vertically keeps it at the
        /// top of any spare height.
        /// </summary>
        public static Style ZenvarelLoginCaption
		{
			get
			{
                Style stLoginCaption = new Style(typeof(Label));

                // View.MarginProperty and VisualElement.BackgroundColorProperty name the same
                // BindableProperty objects as Label.MarginProperty and
                // Label.BackgroundColorProperty used elsewhere, because static fields are reached
                // through derived type names.
                stLoginCaption.Setters.Add(new Setter
				{
					Property = View.MarginProperty,
					Value = new Thickness(1, 40, 1, 40)
				});

                stLoginCaption.Setters.Add(new Setter
				{
					Property = Label.FontFamilyProperty,
					Value = ResourceContainer.AppResources["CompanyFont - LT"].ToString()
				});

                stLoginCaption.Setters.Add(new Setter
				{
					Property = Label.FontSizeProperty,
					Value = 48
				});
                stLoginCaption.Setters.Add(new Setter
				{
					Property = Label.TextColorProperty,
					Value = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
				});
                stLoginCaption.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Transparent
				});
                stLoginCaption.Setters.Add(new Setter
				{
					Property = Label.HorizontalTextAlignmentProperty,
					Value = TextAlignment.Center
				});
                stLoginCaption.Setters.Add(new Setter
				{
					Property = View.VerticalOptionsProperty,
					Value = LayoutOptions.StartAndExpand
				});
                stLoginCaption.Setters.Add(new Setter
				{
					Property = View.HorizontalOptionsProperty,
					Value = LayoutOptions.Center
				});

				return stLoginCaption;
			}
        }
    }
}
