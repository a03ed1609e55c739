/*
 * Builds one list cell that can show any of several request-row layouts: a multi-line editor, a
 * state picker, an equipment picker, an add-attachment button, an attachment preview with a delete
 * area, or a comment box with a caption. The whole view tree is created once in the constructor
 * and placed in column 1 of a grid beside an icon. The grid then shows only the variants whose
 * flag properties on the bound RequestCelllViewModel are true. User actions are forwarded through
 * static events that every instance shares, so one subscriber receives events from all cells and
 * tells them apart by sender or BindingContext. SetupCell does no rebinding and only re-reports
 * the grid's requested size to the base class.
 */
using System;
using Xamarin.Forms;
using DortaTec.GlobalResources;
using DortaTec.ViewModels;

namespace DortaTec.Controls
{
    /// <summary>
    /// All controls bind by property name to the inherited BindingContext. A recycled cell
    /// therefore shows new data just by being given a new RequestCelllViewModel, with no code here
    /// copying values.
    /// </summary>
    public class RequestViewXamlCell : FastGridCell
    {
        #region private variables

        /// <summary>
        /// Kept as fields because the delete image, the preview stacks and the text stack are
        /// created in InitializeViewCell and wired to bindings and gestures after creation.
        /// </summary>
        private Image deleteImage;
        private StackLayout previewDeleteStack;
        private StackLayout previewStack;
        private StackLayout stackText;
        /// <summary>
        /// Created at field initialisation so it exists before the constructor runs. SetupCell
        /// reads its size requests, and InitializeViewCell assigns it as the cell's View.
        /// </summary>
        private readonly Grid overViewGrid = new Grid();
        /// <summary>
        /// The editor is created with the field, unlike the pickers, so its handlers can be
        /// attached in InitializeViewCell before it is placed in the text stack.
        /// </summary>
        private readonly DortaTec.Views.CustomEditor editor = new DortaTec.Views.CustomEditor();
        private DortaTec.Views.CustomPicker machineState;
        private Picker equipment;

        #endregion

        #region public EventHandler

        /// <summary>
        /// These events are static, so one subscription covers every cell instance and stays in
        /// place after any single cell is discarded. EntryOnFocused, EntryOnUnFocused,
        /// OnEditorTextCompleted and OnAddTapped pass the cell as sender. The picker, swipe and
        /// delete events pass the control, picker or gesture sender instead.
        /// </summary>
        public static event EventHandler<FocusEventArgs> EntryOnFocused;
        public static event EventHandler<FocusEventArgs> EntryOnUnFocused;
        public static event EventHandler PickerOnSelectedIndexChanged;
        public static event EventHandler PickerOnFocused;
        public static event EventHandler PickerOnUnFocused;
        public static event EventHandler OnEditorTextCompleted;
        public static event EventHandler<ItemTappedEventArgs> EntryDelete;
        public static event EventHandler OnShowDelete;
        public static event EventHandler OnHideDelete;
        public static event EventHandler OnAddTapped;

        #endregion

        /// <summary>
        /// The entire layout is built here, once per instance. Because InitializeCell and SetupCell
        /// do not touch the view tree, each later change to a row comes only from bindings.
        /// </summary>
        public RequestViewXamlCell()
        {
            InitializeViewCell();
        }

        protected override void InitializeCell()
        {
        }

        /// <summary>
        /// Builds a Size from the grid's WidthRequest and HeightRequest, not from its measured
        /// size. HeightRequest follows the bound RequestedHeight, so a recycled cell reports its
        /// new view model's height here. When a request is unset, the value passed on is Xamarin's
        /// default of -1.
        /// </summary>
        protected override void SetupCell(bool isRecycled)
        {
            Size size = new Size(overViewGrid.WidthRequest, overViewGrid.HeightRequest);
            OnSizeChanged(size);
        }

        public override void OnSizeChanged(Size size)
        {
            base.OnSizeChanged(size);
        }

        private void InitializeViewCell()
        {
            //Iconsource binding
            var icon = new Image
            {
                Style = StyleContainer.ZenvarelProfileLineImage,
                Margin = new Thickness(5, 5, 5, 5)
            };
            // Column 0 always holds this icon. Its image comes from IconSource on whichever view
            // model is bound.
            icon.SetBinding(Image.SourceProperty, nameof(RequestCelllViewModel.IconSource));

            //Editor
            editor.Style = StyleContainer.ZenvarelRequestEditor;
            editor.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"];
            // TextChanges makes the editor grow and shrink as its text changes, so the row height
            // can follow the content unless RequestedHeight on the grid fixes it.
            editor.AutoSize = EditorAutoSizeOption.TextChanges;
            editor.Margin = new Thickness(10, 10, 10, 10);
            editor.PlaceholderColor = (Color)ResourceContainer.AppResources["ZENVARELGrey20"];
            // IsReadOnly, IsEditor and Text1 decide whether the editor can be typed into, whether
            // it shows at all, and what text it holds. Text1 is also shown by the attachment
            // description, the preview and the comment label, so the same field means different
            // things depending on which variant is visible.
            editor.SetBinding(Editor.IsReadOnlyProperty, nameof(RequestCelllViewModel.IsReadOnly));
            editor.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsEditor));
            editor.SetBinding(Editor.TextProperty, nameof(RequestCelllViewModel.Text1));
            editor.SetBinding(Editor.PlaceholderProperty, nameof(RequestCelllViewModel.PlaceholderText));
            editor.SetBinding(Views.CustomEditor.CellTypeProperty, nameof(RequestCelllViewModel.CellType));
            editor.SetBinding(Views.CustomEditor.BorderColorProperty, nameof(RequestCelllViewModel.BorderColor));
            // Focus changes are forwarded with the cell, not the editor, as sender. Completed
            // shares EditorCompleted with both pickers' Unfocused events.
            editor.Focused += EntryFocused;
            editor.Unfocused += EntryUnFocused;
            editor.Completed += EditorCompleted;

            //Object picker
            machineState = new DortaTec.Views.CustomPicker
            {
                Style = StyleContainer.ZenvarelPicker,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELGrey80"],
                FontSize = 12,
            };
            // Losing focus on this picker raises OnEditorTextCompleted, the same event as
            // finishing in the editor, so a subscriber sees one "edit finished" signal for every
            // input kind.
            machineState.Unfocused += EditorCompleted;
            machineState.SetBinding(VisualElement.IsEnabledProperty, nameof(RequestCelllViewModel.RowIsEnabled));
            // SelectedIndex and SelectedItem are both two-way. A choice made by the user therefore
            // writes back to SelectedIndex and MachineState on the view model.
            machineState.SetBinding(Picker.SelectedIndexProperty, nameof(RequestCelllViewModel.SelectedIndex), BindingMode.TwoWay);
            machineState.SetBinding(Picker.SelectedItemProperty, nameof(RequestCelllViewModel.MachineState), BindingMode.TwoWay);
            machineState.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsPicker));
            machineState.SetBinding(Picker.ItemsSourceProperty, nameof(RequestCelllViewModel.ItemSource));
            // ClassId carries the view model's Binding value, which a subscriber that receives
            // this picker as sender can read.
            machineState.SetBinding(ClassIdProperty, nameof(RequestCelllViewModel.Binding));
            // This second IsVisibleProperty binding replaces the IsPicker binding set just above,
            // so visibility of the state picker follows IsState.
            machineState.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsState));
            machineState.SetBinding(Views.CustomPicker.BorderColorProperty, nameof(RequestCelllViewModel.BorderColor));
            machineState.Focused += PickerFocused;
            machineState.SelectedIndexChanged += PickerSelectedIndexChanged;
            // Title and TitleColor are plain resource lookups, not bindings, so every cell shows
            // the same prompt while nothing is selected.
            machineState.Title = ResourceContainer.AppResources["MachineRequestSelect"].ToString();
            machineState.TitleColor = (Color)ResourceContainer.AppResources["ZENVARELGrey20"];

            //Additional equipment
            equipment = new Picker
            {
                Style = StyleContainer.ZenvarelPicker,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                FontSize = 12,
            };
            // Unlike the state picker, this picker does not subscribe to Focused, so
            // PickerOnFocused is raised only for the state picker.
            equipment.Unfocused += EditorCompleted;
            equipment.SetBinding(VisualElement.IsEnabledProperty, nameof(RequestCelllViewModel.RowIsEnabled));
            // SelectedIndex here is bound to the same view model property as the state picker's.
            // In a given cell only one picker is meant to be visible, as set by IsState or
            // IsEquipment.
            equipment.SetBinding(Picker.SelectedIndexProperty, nameof(RequestCelllViewModel.SelectedIndex));
            // SelectedItem maps to DeviceName and uses the default binding mode, while the state
            // picker's SelectedItem binding is declared two-way.
            equipment.SetBinding(Picker.SelectedItemProperty, nameof(RequestCelllViewModel.DeviceName));
            equipment.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsPicker));
            equipment.SetBinding(Picker.ItemsSourceProperty, nameof(RequestCelllViewModel.ItemSource));
            equipment.SetBinding(ClassIdProperty, nameof(RequestCelllViewModel.Binding));
            // As with the state picker, this binding replaces the IsPicker one, so IsEquipment
            // alone decides whether the equipment picker shows.
            equipment.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsEquipment));
            equipment.SelectedIndexChanged += PickerSelectedIndexChanged;

            //Attachment 
            var addAttachment = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                WidthRequest = 25,
                HeightRequest = 25,
                Margin = new Thickness(0, 0, 0, 0),
                Source = ResourceContainer.AppResources["Icon.AddAttachment"].ToString()
            };
            addAttachment.SetBinding(VisualElement.IsEnabledProperty, nameof(RequestCelllViewModel.RowIsEnabled));
            // The add icon's visibility is bound two-way to IsAddButton.
            addAttachment.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsAddButton), BindingMode.TwoWay);

            var descAttachment = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 10, 0),
                FontSize = 12,
                WidthRequest = 50,
                HeightRequest = 50,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            // The text beside the add icon is Text1, the same property the editor edits.
            descAttachment.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text1));
            descAttachment.SetBinding(VisualElement.IsEnabledProperty, nameof(RequestCelllViewModel.RowIsEnabled));

            var attachmentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { addAttachment, descAttachment }
            };
            attachmentStack.SetBinding(VisualElement.IsEnabledProperty, nameof(RequestCelllViewModel.RowIsEnabled));

            // An empty 50-unit-high label placed under the attachment row inside the 50-high
            // button stack. It adds no content and only takes up vertical space.
            var label = new Label
            {
                HeightRequest = 50,
                Text = string.Empty
            };

            var buttonStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                HeightRequest = 50,
                Children = { attachmentStack, label}
            };
            // IsButton shows or hides the whole add-attachment block, icon, text and spacer
            // together.
            buttonStack.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsButton));

            // One recognizer instance is added to four nested views, so a tap on the icon, the
            // text, their row or the outer stack all reach AddTapped.
            var tapAttachmentAdd = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            tapAttachmentAdd.Tapped += AddTapped;
            addAttachment.GestureRecognizers.Add(tapAttachmentAdd);
            descAttachment.GestureRecognizers.Add(tapAttachmentAdd);
            attachmentStack.GestureRecognizers.Add(tapAttachmentAdd);
            buttonStack.GestureRecognizers.Add(tapAttachmentAdd);

            //Preview Image
            var previewImage = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 150,
                Margin = new Thickness(0, 0, 0, 0),
            };
            // IsPreview is bound on the image, its holder, the label stack and previewStack, so
            // all parts of the preview appear and disappear together.
            previewImage.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsPreview));
            previewImage.SetBinding(Image.SourceProperty, nameof(RequestCelllViewModel.Preview));

            var previewImageStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 150,
                WidthRequest = 150,
                Children = { previewImage }
            };
            previewImageStack.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsPreview));

            //Preview Texts and labelStack
            var previewLabelDesc = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            // The preview shows Text1, Text2 and Text3 as three stacked lines next to the preview
            // image.
            previewLabelDesc.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text1));

            var previewLabelTime = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            previewLabelTime.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text2));

            var previewLabelDuration = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            previewLabelDuration.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text3));

            var previewLabelStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children = { previewLabelDesc, previewLabelTime, previewLabelDuration }
            };
            previewLabelStack.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsPreview));

            //Comment Texts and label name
            var commentLabel1 = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            commentLabel1.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text1));

            var commentLabel2 = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            commentLabel2.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text2));

            var commentLabel3 = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"]
            };
            commentLabel3.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.Text3));

            // The comment variant shows the same three text properties, Text1 to Text3, inside a
            // white borderless frame instead of beside an image.
            var commentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(-10, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                Children = { commentLabel1, commentLabel2, commentLabel3 }
            };
            commentStack.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsComment));

            var commentFrame = new Frame
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"],
                BorderColor = Color.Transparent,
                HasShadow = false,
                Content = commentStack
            };
            commentFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.IsComment));
            // OneWayToSource pushes the frame's rendered Height into FrameHeight on the view
            // model. Data flows from the view to the model here, the reverse of the other
            // bindings.
            commentFrame.SetBinding(VisualElement.HeightProperty, nameof(RequestCelllViewModel.FrameHeight), BindingMode.OneWayToSource);

            var commentLabel = new Label
            {
                Style = StyleContainer.ZenvarelRequestProfileLabel,
                FontSize = 8,
                Margin = new Thickness(10, -5, 0, 7),
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELGrey80"]
            };
            commentLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.ShowLabel));
            // The caption's height request, visibility and text all come from the view model.
            // RequiredHeightRequest controls how much room it takes under the comment frame.
            commentLabel.SetBinding(VisualElement.HeightRequestProperty, nameof(RequestCelllViewModel.RequiredHeightRequest));
            commentLabel.SetBinding(Label.TextProperty, nameof(RequestCelllViewModel.LabelText));

            previewStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { previewImageStack, previewLabelStack }
            };

            deleteImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 25,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile(ResourceContainer.AppResources["Icon.Delete"].ToString())
            };

            // A fixed 75-wide red panel holding the delete icon. It is added last to the
            // horizontal previewStack, so it sits to the right of the preview labels.
            previewDeleteStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)ResourceContainer.AppResources["TorleLixRed"],
                Margin = new Thickness(0, 0, 0, 0),
                WidthRequest = 75,
                Children = { deleteImage }
            };

            // The delete panel is added after construction rather than in the initializer. Its
            // position as the last child is what keeps it on the right edge.
            previewStack.Children.Add(previewDeleteStack);

            // These bindings use string names, not nameof. Both the delete icon and its panel
            // follow ShowDelete, so the panel only takes up space while delete is shown.
            deleteImage.SetBinding(VisualElement.IsVisibleProperty, "ShowDelete");
            previewDeleteStack.SetBinding(VisualElement.IsVisibleProperty, "ShowDelete");
            previewStack.SetBinding(VisualElement.IsVisibleProperty, "IsPreview");

            // Tapping only the delete icon, not the red panel around it, triggers
            // OnDeleteAttachment.
            var tapAttachment = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            tapAttachment.Tapped += OnDeleteAttachment;
            deleteImage.GestureRecognizers.Add(tapAttachment);

            // Swipe recognizers are attached only on platforms other than Android, so on Android a
            // swipe on the preview does not reach SwipeAttachment from this cell.
            if (Device.RuntimePlatform != Device.Android)
            {
                var leftSwipeInit = new SwipeGestureRecognizer();
                leftSwipeInit.Swiped += SwipeAttachment;
                // The left and right recognizers share one handler, which tells them apart by
                // e.Direction.
                leftSwipeInit.Direction = SwipeDirection.Left;

                var rightSwipeInit = new SwipeGestureRecognizer();
                rightSwipeInit.Swiped += SwipeAttachment;
                rightSwipeInit.Direction = SwipeDirection.Right;

                previewStack.GestureRecognizers.Add(leftSwipeInit);
                previewStack.GestureRecognizers.Add(rightSwipeInit);
            }

            //Text Stack for all labels and editor texts
            stackText = new StackLayout
            {
                Style = StyleContainer.ZenvarelProfileLabelStack,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { editor, machineState, equipment, buttonStack, previewStack, commentFrame, commentLabel }
            };

            //main grid
            overViewGrid.Style = StyleContainer.ZenvarelRequestGrid;
            // The icon takes column 0 and every content variant goes in column 1. Column sizes
            // come from the ZenvarelRequestGrid style.
            overViewGrid.Children.Add(icon, 0, 0);
            // stackText holds every variant in a fixed order: editor, state picker, equipment
            // picker, add button, preview, comment frame, caption. Hidden children take no space,
            // so what shows is the subset whose flags are true.
            overViewGrid.Children.Add(stackText, 1, 0);
            overViewGrid.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"];
            // RequestedHeight sets the grid's height request, and CellIsVisible can hide the whole
            // row's content at once.
            overViewGrid.SetBinding(VisualElement.HeightRequestProperty, nameof(RequestCelllViewModel.RequestedHeight));
            overViewGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(RequestCelllViewModel.CellIsVisible));

            // Assigning View last means the cell exposes its content only after every child and
            // binding is in place.
            View = overViewGrid;
        }

        private void DeleteItem_Clicked(object sender, EventArgs e)
        {
        }

        private void NativeAndroidListViewRendererSwipeEvent(object sender, CustomSwipeEventArgs e)
        {
            System.Drawing.RectangleF objectBounds = DependencyService.Get<ILocationFetcher>().GetCoordinates(this);
            if (BindingContext is RequestCelllViewModel cell) {
                if (cell.Binding == RequestBinding.Attachment && cell.CellType == RequestLineType.Attachment) {
                    e.ViewCellObjectBounds = objectBounds;
                    float xmin = objectBounds.X;
                    float xmax = objectBounds.X + objectBounds.Width;
                    float ymin = objectBounds.Y - objectBounds.Height;
                    float ymax = objectBounds.Y;
                    if ((e.X1 > xmin && e.X1 < xmax) || (e.X2 > xmin && e.X2 < xmax)) {
                        if ((e.Y1 > ymin && e.Y1 < ymax) || (e.Y2 > ymin && e.Y2 < ymax)) {
                            if (e.Direction == SwipeDirection.Left) {
                                OnShowDelete?.Invoke(sender, e);
                            } else if (e.Direction == SwipeDirection.Right) {
                                OnHideDelete?.Invoke(sender, e);
                            }
                        }
                    }
                }
            }
        }

        private void ItemInvoked(object sender, EventArgs e)
        {
            OnHideDelete?.Invoke(sender, e);
        }

        /// <summary>
        /// The cell itself, not the tapped view, is passed as sender. Its BindingContext tells the
        /// subscriber which request row asked to add an attachment.
        /// </summary>
        private void AddTapped(object sender, EventArgs e)
        {
            OnAddTapped?.Invoke(this, e);
        }

        private void OnDeleteAttachment(object sender, EventArgs e)
        {
            // Wraps this cell's View and current BindingContext in an ItemTappedEventArgs with
            // index 0. A subscriber gets the row's view model from the event's Item rather than
            // from a list position.
            var item = new ItemTappedEventArgs(this.View, this.BindingContext, 0);
            EntryDelete?.Invoke(sender, item);
        }

        /// <summary>
        /// A left swipe raises OnShowDelete and a right swipe raises OnHideDelete. Any other
        /// direction is ignored, because only left and right recognizers are attached.
        /// </summary>
        private void SwipeAttachment(object sender, SwipedEventArgs e)
        {
            if (e.Direction == SwipeDirection.Left) {

                OnShowDelete?.Invoke(sender, e);
            } else if (e.Direction == SwipeDirection.Right) {
                OnHideDelete?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Shared by the editor's Completed event and both pickers' Unfocused events. Each raises
        /// OnEditorTextCompleted with the cell as sender and EventArgs.Empty, so the subscriber
        /// cannot tell from the arguments which control finished.
        /// </summary>
        private void EditorCompleted(object sender, EventArgs e)
        {
            OnEditorTextCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards with the picker as sender, unlike EditorCompleted which passes the cell.
        /// </summary>
        private void PickerFocused(object sender, EventArgs e)
        {
            PickerOnFocused?.Invoke(sender, EventArgs.Empty);
        }

        private void PickerUnFocused(object sender, EventArgs e)
        {
            PickerOnUnFocused?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Both pickers share this handler, so the view model's Binding, not the sender, decides
        /// which picker is reported. For example, if Binding is Equipment, a change raised by
        /// either picker sets equipment.SelectedItem to DeviceName and raises the event with the
        /// equipment picker as sender.
        /// </summary>
        private void PickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // With no RequestCelllViewModel bound, or a Binding other than State or Equipment,
            // nothing is raised.
            var vm = BindingContext as RequestCelllViewModel;
            if (vm != null) {
                // Copies the view model value back onto the picker before notifying. A subscriber
                // reading the sender then sees SelectedItem matching the bound value.
                if (vm.Binding == RequestBinding.State) {
                    machineState.SelectedItem = vm.MachineState;
                    PickerOnSelectedIndexChanged?.Invoke(machineState, EventArgs.Empty);
                } else if (vm.Binding == RequestBinding.Equipment) {
                    equipment.SelectedItem = vm.DeviceName;
                    PickerOnSelectedIndexChanged?.Invoke(equipment, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Both focus handlers pass the cell as sender and the editor's own FocusEventArgs
        /// unchanged.
        /// </summary>
        private void EntryUnFocused(object sender, FocusEventArgs e)
        {
            EntryOnUnFocused?.Invoke(this, e);
        }

        private void EntryFocused(object sender, FocusEventArgs e)
        {
            EntryOnFocused?.Invoke(this, e);
        }
    }
}
