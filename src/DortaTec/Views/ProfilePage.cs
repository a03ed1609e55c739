/*
 * Builds a profile editing page with a tappable photo header, a bound name caption and three entry
 * rows for name, phone and e‑mail, all inside a scroll view. The constructor hands a new
 * ProfileViewModel to the base class, reads it back as the binding context, builds the controls
 * and then sets the translated title. Taps on the header open the view model's photo dialog, while
 * CustomFunction reacts to a Label sender by its AutomationId to clear the profile, remove the
 * photo, take one or pick one. OnSizeAllocated stretches the layout and entries to
 * App.ScreenWidth.
 */
using System;
using System.Threading.Tasks;
using DortaTec.GlobalResources;
using DortaTec.Services;
using DortaTec.ViewModels;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class ProfilePage : ActivityScreenBase, ITranslator
    {
        /// <summary>
        /// The same instance that was passed to the base constructor, so values set here reach
        /// every binding on the page.
        /// </summary>
        private readonly ProfileViewModel viewModel;

        Entry name;
        Entry telefon;
        Entry email;

        StackLayout mainStack;

        public ProfilePage()
          : base(new ProfileViewModel())
        {
            // BaseModel returns the object given to base, and the cast relies on it being the
            // ProfileViewModel created in the constructor call.
            BindingContext = viewModel = (ProfileViewModel)BaseModel;
            CreateControls();

            // The name field is only assigned inside CreateControls, so this line must stay after
            // that call or it throws a NullReferenceException.
            BackgroundColor = name.BackgroundColor;

            // Registering hands the page to the Translator, and StartTranslate is called directly
            // so the title is already set when the page is built.
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
        }

        public void StartTranslate()
        {
            // The title is read from the resource dictionary on each call, so calling again after
            // the resources change updates it.
            Title = ResourceContainer.AppResources["Menu.Profile.Text"].ToString();
        }

        /// <summary>
        /// Static, so the flag is shared by every ProfilePage instance: while one action awaits a
        /// photo, calls on any instance return at once.
        /// </summary>
        private static bool inAction;

        /// <summary>
        /// Being async void, the caller cannot await this method, so the catch block is what keeps
        /// photo service errors from leaving it.
        /// </summary>
        protected override async void CustomFunction(object sender)
        {
            if (inAction)
            {
                return;
            }

            try
            {
                inAction = true;

                // A sender that is not a Label, or a label with another AutomationId, changes
                // nothing but still sets and clears the flag.
                var label = sender as Label;
                if (label != null)
                {
                    switch (label.AutomationId)
                    {
                        case "1":
                            // Case "1" resets the whole profile, and the entries show empty text
                            // through their bindings.
                            viewModel.ProfileImagePath = null;
                            viewModel.Name = string.Empty;
                            viewModel.Telefon = string.Empty;
                            viewModel.EMail = string.Empty;
                            break;

                        case "2":
                            // Case "2" removes only the photo and keeps the text fields.
                            viewModel.ProfileImagePath = null;
                            break;

                        case "3":
                            // The code after this await runs on the UI thread again, where the view
                            // model setters update the bound image.
                            var media = await PhotoService.MakePhoto();

                            // A null result stores an empty string, not the null that cases "1"
                            // and "2" store.
                            if (media == null)
                            {
                                viewModel.ProfileImagePath = string.Empty;
                            }
                            else
                            {
                                viewModel.ProfileImagePath = media.Path;
                            }

                            break;

                        case "4":
                            // Whatever GetPhoto returns is stored as it is, null included.
                            viewModel.ProfileImagePath = await PhotoService.GetPhoto();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The error is shown to the user, and the finally block still clears the flag so
                // the page accepts the next action.
                InfoBox.DefaultBox.ShowMessage(e);
            }
            finally
            {
                inAction = false;
            }
        }

        /// <summary>
        /// Widths come from App.ScreenWidth, not from the width argument; with a screen width of
        /// 360 the stack gets 360 and each entry gets 260.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            mainStack.WidthRequest = App.ScreenWidth;

            name.WidthRequest = App.ScreenWidth - 100;
            telefon.WidthRequest = App.ScreenWidth - 100;
            email.WidthRequest = App.ScreenWidth - 100;
        }

        /// <summary>
        /// Must run before OnSizeAllocated, which uses mainStack and the three entry fields.
        /// </summary>
        private void CreateControls()
        {
            var titleImage = new Image
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 250
            };

            // Binds to ProfileImage, while CustomFunction writes ProfileImagePath.
            titleImage.SetBinding(Image.SourceProperty, "ProfileImage");

            var tapImage = new TapGestureRecognizer();
            tapImage.Tapped += ImageTapped;
            // This recognizer instance is also added to viewStack below, so a tap on the image or
            // anywhere in the header runs ImageTapped.
            titleImage.GestureRecognizers.Add(tapImage);

            var label = new Label()
            {
                Margin = new Thickness(0, 0, 0, 10),
                Style = StyleContainer.ZenvarelLabelDetailPage,
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Shows the view model's Profilename under the header image.
            label.SetBinding(Label.TextProperty, "Profilename");

            var viewStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                Children = { titleImage, label }
            };

            viewStack.GestureRecognizers.Add(tapImage);

            #region name stack

            var nameImage = new Image
            {
                Style = StyleContainer.ZenvarelProfileLineImage,
                Source = ImageSource.FromFile(ResourceContainer.AppResources["ProfilePage.Name.Icon"].ToString())
            };

            // The entries are kept in fields because the constructor and OnSizeAllocated use them
            // after this method returns.
            name = new Entry
            {
                Style = StyleContainer.ZenvarelProfileEntry
            };

            // All three entries share the same focus and unfocus handlers.
            name.Focused += EntryFocused;
            name.Unfocused += EntryUnFocused;

            // Entry.Text binds two‑way by default, so typing writes straight back to Name.
            name.SetBinding(Entry.TextProperty, "Name");

            var nameLabel = new Label
            {
                Style = StyleContainer.ZenvarelProfileLabel,
                Text = ResourceContainer.AppResources["ProfilePage.NameLabel.Text"].ToString()
            };

            var nameContent = new StackLayout
            {
                Style = StyleContainer.ZenvarelProfileLabelStack,
                Children = { name, nameLabel }
            };

            var nameStack = new StackLayout()
            {
                Style = StyleContainer.ZenvarelProfileStack,
                Margin = new Thickness(5, 25, 0, 0),
                Children = { nameImage, nameContent }
            };

            #endregion

            #region telefon stack

            var telefonImage = new Image
            {
                Style = StyleContainer.ZenvarelProfileLineImage,
                Source = ImageSource.FromFile(ResourceContainer.AppResources["ProfilePage.Telefon.Icon"].ToString())
            };

            telefon = new Entry
            {
                Style = StyleContainer.ZenvarelProfileEntry
            };

            telefon.Focused += EntryFocused;
            telefon.Unfocused += EntryUnFocused;

            telefon.SetBinding(Entry.TextProperty, "Telefon");

            var telefonLabel = new Label
            {
                Style = StyleContainer.ZenvarelProfileLabel,
                Text = ResourceContainer.AppResources["ProfilePage.TelefonLabel.Text"].ToString()
            };

            var telefonContent = new StackLayout
            {
                Style = StyleContainer.ZenvarelProfileLabelStack,
                Children = { telefon, telefonLabel }
            };

            var telefonStack = new StackLayout()
            {
                Style = StyleContainer.ZenvarelProfileStack,
                Margin = new Thickness(5, 1, 0, 0),
                Children = { telefonImage, telefonContent }
            };

            #endregion

            #region email stack

            var emailImage = new Image
            {
                Style = StyleContainer.ZenvarelProfileLineImage,
                Source = ImageSource.FromFile(ResourceContainer.AppResources["ProfilePage.EMail.Icon"].ToString())
            };

            email = new Entry
            {
                Style = StyleContainer.ZenvarelProfileEntry
            };

            email.Focused += EntryFocused;
            email.Unfocused += EntryUnFocused;

            email.SetBinding(Entry.TextProperty, "EMail");

            var emailLabel = new Label
            {
                Style = StyleContainer.ZenvarelProfileLabel,
                Text = ResourceContainer.AppResources["ProfilePage.EMailLabel.Text"].ToString()
            };

            var emailContent = new StackLayout
            {
                Style = StyleContainer.ZenvarelProfileLabelStack,
                Children = { email, emailLabel }
            };

            var emailStack = new StackLayout()
            {
                Style = StyleContainer.ZenvarelProfileStack,
                Margin = new Thickness(5, 1, 0, 0),
                Children = { emailImage, emailContent }
            };

            #endregion

            // The negative left margin and wider right margin shift the stack slightly left of the
            // page edge.
            mainStack = new StackLayout()
            {
                Margin = new Thickness(-2, 0, 15, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { viewStack, nameStack, telefonStack, emailStack }
            };

            var viewScroll = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mainStack
            };

            // If the base class already set an AbsoluteLayout as content, the scroll view goes in
            // at index 0 so the other children draw on top of it; otherwise it becomes the whole
            // content.
            if (Content is AbsoluteLayout absoluteLayout)
            {
                absoluteLayout.Children.Insert(0, viewScroll);
            }
            else
            {
                Content = viewScroll;
            }
        }

        private void ImageTapped(object sender, EventArgs e)
        {
            // Tapping the image or the header stack opens the same photo dialog.
            viewModel.ShowPhotoDialog();
        }
    }
}
