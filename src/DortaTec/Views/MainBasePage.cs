/*
 * Shared layout for the main info pages: a stack holding a spacer label, an image, a text label
 * and a login button. The constructor builds the controls and then hooks up resizing and the
 * button. Pages built on it fill the image and text through FileSource and InfoText from their
 * StartTranslate overrides. Every resize sets the image to half the stack height. The button, or
 * an automatic login at startup, replaces the navigation with a login page.
 */
using DortaTec.GlobalResources;
using DortaTec.Services;
using System;
using Xamarin.Forms;

namespace DortaTec.Views
{
    public class MainBasePage : ActivityScreenBase, ITranslator
    {
        public MainBasePage()
        {
            // Must run first: the control fields stay null until CreateControls assigns them, and
            // the button subscription below already uses them.
            CreateControls();

            BindingContext = BaseModel;

            SizeChanged += MainBasePageSizeChanged;
            // Pressed fires on touch-down, so the login page opens without waiting for release.
            button.Pressed += LoginClicked;
            Translator.Instance.RegisterPageForTranslate(this);
            // With automatic login on, navigation to the login screen is queued from the
            // constructor, so it runs once the app has shown its main page and then replaces it.
            if (App.IsAutoLogOn)
            {
                Device.BeginInvokeOnMainThread(() => LoginClicked(this, EventArgs.Empty));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            CorrectSize();
        }

        /// <summary>
        /// Wraps a new LoginPage in a NavigationPage and has PageCleaner swap it in for this page;
        /// any exception is shown in the default info box instead of leaving the handler.
        /// </summary>
        private void LoginClicked(object sender, EventArgs e)
        {
            try
            {
                var nextPage = new NavigationPage(new LoginPage());
                PageCleaner.ClearNavigationStack(this, nextPage, true);
            }
            catch (Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }

        private void MainBasePageSizeChanged(object sender, EventArgs e)
        {
            CorrectSize();
        }

        /// <summary>
        /// Gives the image half of the stack's current height, e.g. a 600-unit stack yields
        /// HeightRequest 300; it runs on both size notifications.
        /// </summary>
        private void CorrectSize()
        {
            var height = mainStack.Height;
            image.HeightRequest = height / 2;
        }

        private void CreateControls()
        {
            emptyLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 20,
                Margin = new Thickness(20, 0, 20, 7),
                FontSize = 16,
                Text = " " //Space is needed on iOS for the coorect label size
            };
            image = new Image
            {
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 150
            };
            label = new Label
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(20, 10, 20, 7),
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // The colours come from the app resource dictionary, and the casts expect those
            // entries to hold Color values.
            button = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                HeightRequest = 60,
                FontSize = 16,
                BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"],
                BorderColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                TextColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            // The child order sets the vertical layout: spacer, image, text, then the button,
            // which EndAndExpand pushes to the bottom.
            mainStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    emptyLabel,
                    image,
                    label,
                    button
                }
            };
            Content = mainStack;
        }

        Image image;
        Label label;
        Label emptyLabel;
        Button button;
        StackLayout mainStack;

        public ImageSource FileSource
        {
            get { return image.Source; }
            set { image.Source = value; }
        }

        public string InfoText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        /// <summary>
        /// Sets only the button caption; overrides call this first and then set their own title,
        /// image and text.
        /// </summary>
        public virtual void StartTranslate()
        {
            button.Text = ResourceContainer.AppResources["LoginPage.Login"].ToString();
        }
    }
}
