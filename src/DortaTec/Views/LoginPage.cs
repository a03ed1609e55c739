/*
 * Builds and runs the sign-in screen. The constructor creates the controls, binds them to a
 * LoginViewModel and registers the page so that its placeholders are translated again. A login
 * click either accepts the service account locally or calls the view model's web login. Both
 * successful paths go through LoadMain, which builds a TorleLix page on the UI thread and, once
 * that page raises Loaded, replaces the navigation stack with it. Busy overlays are shown through
 * BaseModel.SetBusyState at each stage, and MainPage.TimerEnabled is switched off before a login
 * and back on when cancelling.
 */
using System;

using Xamarin.Forms;

using DortaTec.ViewModels;

namespace DortaTec.Views
{
	public class LoginPage : ActivityScreenBase, GlobalResources.ITranslator
	{
	
		/// <summary>
		/// Holds the page that LoadMain creates until its Loaded event fires, so that PageLoaded
		/// can unsubscribe from and navigate to that same instance.
		/// </summary>
		TorleLix tempPage;
	
		Entry loginName;
		Entry loginPassword;
		ScrollView scrollView;
		StackLayout mainStack;
		Button configButton;
		/// <summary>
		/// Typed reference to the same object that the base class exposes as BaseModel. It is cast
		/// once in the constructor.
		/// </summary>
		readonly LoginViewModel viewModel;
	
		#region Constructor
//----------------------------------------------------------------

		public LoginPage() : base(new LoginViewModel())
		{
			// Reset before the controls are built, so an administration flag from an earlier
			// sign-in does not carry over.
			App.IsAdministration = false;
		
			BindingContext = viewModel = (LoginViewModel)BaseModel;

			// Must run before Init and before translation registration, because the bindings and
			// StartTranslate use the fields that CreateControls fills.
			CreateControls();
			viewModel.Init();

			BackgroundColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELWhite"];

			// After registration the translator can call StartTranslate on this page whenever the
			// language changes.
			GlobalResources.Translator.Instance.RegisterPageForTranslate(this);
		}
	
		#endregion
	
		#region Methods
//----------------------------------------------------------------

		public void StartTranslate()
		{
			// The placeholders are assigned directly rather than bound, so they have to be
			// rewritten here on every translation.
			loginName.Placeholder = GlobalResources.ResourceContainer.AppResources["LoginPage.Username"].ToString();
			loginPassword.Placeholder = GlobalResources.ResourceContainer.AppResources["LoginPage.Password"].ToString();
		}

//----------------------------------------------------------------

		protected override void OnAppearing()
		{
			base.OnAppearing();
			scrollView.WidthRequest = App.ScreenWidth;
			scrollView.HeightRequest = App.ScreenHeight;
		
			// Clears any busy overlay left from an earlier visit, such as one set during a login
			// attempt.
			BaseModel.SetBusyState(this, false, string.Empty, 0);
		
			// Both entries are created disabled and only become usable once the page appears.
			loginName.IsEnabled = true;
			loginPassword.IsEnabled = true;

            DependencyService.Get<Interfaces.IKeyboardHelper>().HideKeyboard();
		}

//----------------------------------------------------------------

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

//----------------------------------------------------------------

		protected override void OnSizeAllocated(double width, double height)
		{
			// Keeps the scroll view and the main stack the same size as the page, so the layout
			// still fills the screen after a rotation or resize.
			base.OnSizeAllocated(width, height);
			scrollView.WidthRequest = width;
			scrollView.HeightRequest = height;
			mainStack.WidthRequest = width;
			mainStack.HeightRequest = height;
		}

//----------------------------------------------------------------

		void CreateControls()
		{
			Label loginLabel = new Label { Style = GlobalResources.StyleContainer.ZenvarelLoginCaption };
			loginLabel.SetBinding(Label.TextProperty, "LoginText");

			loginName = new Entry
			{
				Style = GlobalResources.StyleContainer.ZenvarelEntry,
				IsEnabled = false,
				PlaceholderColor = Color.LightGray,
				Placeholder = GlobalResources.ResourceContainer.AppResources["LoginPage.Username"].ToString()
			};
			loginName.Focused += EntryFocused;
			loginName.Unfocused += EntryUnFocused;
			// Username and Password are bound to the view model, so the login handlers read the
			// typed values through viewModel.
			loginName.SetBinding(Entry.TextProperty, "Username");

			loginPassword = new Entry
			{
				Style = GlobalResources.StyleContainer.ZenvarelLoginEntry,
				IsEnabled = false,
				PlaceholderColor = Color.LightGray,
				Placeholder = GlobalResources.ResourceContainer.AppResources["LoginPage.Password"].ToString()
			};
			loginPassword.Focused += EntryFocused;
			loginPassword.Unfocused += EntryUnFocused;
			loginPassword.SetBinding(Entry.TextProperty, "Password");
		
			Label langLabel = new Label
			{
				HeightRequest = 30,
				Style = GlobalResources.StyleContainer.ZenvarelLabelDetailPage,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 10, 5)
			};
			langLabel.SetBinding(Label.TextProperty, "LanguageText");

			Picker langPicker = new Picker
			{ Style = GlobalResources.StyleContainer.ZenvarelPicker, ItemsSource = Services.LanguageStore.Instance.Languages };
			langPicker.Focused += EntryFocused;
			langPicker.Unfocused += EntryUnFocused;
			langPicker.SelectedIndexChanged += LanguagePickerSelectedIndexChanged;
			// The two-way binding writes the chosen language into LanguageSelected; the
			// SelectedIndexChanged handler then translates again.
			langPicker.SetBinding(Picker.SelectedItemProperty, "LanguageSelected", BindingMode.TwoWay);
		
			Button cancelButton = new Button { Style = GlobalResources.StyleContainer.ZenvarelButton };
			cancelButton.SetBinding(Button.TextProperty, "CancelText");
			cancelButton.Clicked += CancelButtonClicked;

			Button loginButton = new Button { Style = GlobalResources.StyleContainer.ZenvarelButton };
			loginButton.SetBinding(Button.TextProperty, "LoginText");
			loginButton.Clicked += LoginButtonClicked;
		
			configButton = new Button
			{ VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Style = GlobalResources.StyleContainer.ZenvarelButton, WidthRequest = 310, IsVisible = App.IsAdministration, Text = GlobalResources.ResourceContainer.AppResources["SettingsPage.Title"].ToString() };
			configButton.Clicked += ConfigButtonClicked;

			CustomSwitch stayLoggedSwitch = new CustomSwitch{ HeightRequest = 30, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, OnColor = (Color)GlobalResources.ResourceContainer.AppResources["ZENVARELGreen"], FlowDirection = FlowDirection.LeftToRight, Margin=new Thickness(0,0,15,5) };
			stayLoggedSwitch.SetBinding(Switch.IsToggledProperty, "StayLoggedIn", BindingMode.TwoWay);
			Label switchLabel = new Label
			{
				HeightRequest = 30,
				Style = GlobalResources.StyleContainer.ZenvarelLabelDetailPage,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 10, 5) };
			switchLabel.SetBinding(Label.TextProperty, "StayLoggedText");
			StackLayout switchLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Children = { switchLabel, stayLoggedSwitch }
			};

		
			mainStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Children = {
					new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Fill, Spacing = 10, Children = { loginLabel, loginName, loginPassword, switchLayout }},
					new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 10, Children = { langLabel, langPicker }},
					new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 10, Children = { cancelButton, loginButton }},
				}
			};

			// The base page's content must be an AbsoluteLayout. Inserting at index 0 places the
			// scroll view beneath every child the base page already holds, so those children stay
			// drawn on top.
			scrollView = new ScrollView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Content = mainStack };
		    ((AbsoluteLayout)Content).Children.Insert(0, scrollView);
		}
	
	//----------------------------------------------------------------------------------------------
	
		async void LoginButtonClicked(object sender, EventArgs e)
		{
			// Because of ConfigureAwait(false), the code after this await may continue on a
			// thread-pool thread. This is why the later UI work is posted with
			// Device.BeginInvokeOnMainThread.
			await System.Threading.Tasks.Task.Run(() =>
			{ BaseModel.SetBusyState(this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.Login"].ToString(), 5); }).ConfigureAwait(false);
		
			// The service login takes the password whose SHA-256 hash def.txt of this installation holds.
			string temp = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(viewModel.Password ?? string.Empty)));
			// The service login needs a stored hash, the exact username "Administrator" and a
			// matching hex digest. Convert.ToHexString yields uppercase and the comparison ignores
			// case, so the stored hash may be written in either case. A null password is hashed as
			// an empty string.
			if (!string.IsNullOrEmpty(EvdaVex.GlobalValues.Constants.ServicePassword) && viewModel.Username.Equals("Administrator", StringComparison.Ordinal) && temp.Equals(EvdaVex.GlobalValues.Constants.ServicePassword, StringComparison.OrdinalIgnoreCase))
			{
				// The service path sets the administration flag, stops the timer and skips the web
				// login entirely.
				App.IsAdministration = true;
				MainPage.TimerEnabled = false;
				LoadMain();
				return;
			}

			App.IsAdministration = false;
			await System.Threading.Tasks.Task.Run(() =>
			{
                viewModel.IndicatorMessage = GlobalResources.ResourceContainer.AppResources["ActivityText.Login"].ToString();
                viewModel.IsBusy = true;
			}).ConfigureAwait(false);

            // StartLogin is async void and is not awaited, so its exceptions are handled only by
            // its own catch block.
            StartLogin();
		}

	    async void StartLogin()
	    {
	        try
	        {
	            await System.Threading.Tasks.Task.Run(() => { BaseModel.SetBusyState(this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.Login"].ToString(), 5); }).ConfigureAwait(false);
	            MainPage.TimerEnabled = false;
                // A false result leads to the failure message, while a thrown exception is shown
                // through InfoBox.
                var result = await viewModel.WebLogin().ConfigureAwait(false);
	            
	            if (result)
	            {
	                LoadMain();
	            }
	            else
	            {
	                await System.Threading.Tasks.Task.Run(() => {
	                    // The server's text is looked up indirectly. For example, if
	                    // "Server.CurrentServer" holds "Server.A", the message is the failure
	                    // text, a newline, and then Properties["Server.A"] in quotes.
	                    var faultContent = string.Format("{0} '{1}'", GlobalResources.ResourceContainer.AppResources["ActivityText.FailedLogin"] + Environment.NewLine,
	                        Application.Current.Properties[Application.Current.Properties["Server.CurrentServer"].ToString()]);
	                    // The busy state is kept true, so the failure text stays visible on
	                    // App.MainBasePage's model.
	                    App.MainBasePage.BaseModel.SetBusyState(this, true, faultContent, 5);
	                }).ConfigureAwait(false);
	            }
	        }
	        catch (Exception ex)
	        {
                Services.InfoBox.DefaultBox.ShowMessage(ex);
	        }
	    }

	    async void LoadMain()
	    {
			// LoadMain is shared by the service login, a successful web login and the settings
			// button.
			await System.Threading.Tasks.Task.Run(() => { BaseModel.SetBusyState(this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.DataTransfer"].ToString(), 10); }).ConfigureAwait(false);

			await System.Threading.Tasks.Task.Run(() =>
			{ 
				// The page has to be built on the UI thread. CreateCulture(true) runs first so
				// that the new page is created under the current culture.
				Device.BeginInvokeOnMainThread(() =>
				{
					GlobalResources.Translator.Instance.CreateCulture(true);
					tempPage = new TorleLix();
					tempPage.Loaded += PageLoaded;
				});
			}).ConfigureAwait(false);
		}

		void PageLoaded(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// The handler unsubscribes first, so a second Loaded event cannot navigate again.
				tempPage.Loaded -= PageLoaded;
				BaseModel.SetBusyState(this, false, string.Empty, 0);
				// Replaces the navigation stack with the newly loaded page.
				DortaTec.Services.PageCleaner.ClearNavigationStack(this, tempPage,  true);  
			});
		}
	
		void CancelButtonClicked(object sender, EventArgs e)
		{
			// Turns back on the timer that the login paths switch off, then returns to the
			// existing MainPage instance.
			MainPage.TimerEnabled = true;
			DortaTec.Services.PageCleaner.ClearNavigationStack(this, MainPage.MainPageInstance, true);
		}
	
		void ConfigButtonClicked(object sender, EventArgs e)
		{
			// Opens the main page directly, with no credential check.
			LoadMain();
		}

        void LanguagePickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Translates again after the binding has stored the new language.
            viewModel.StartTranslate();
        }

        #endregion
    }
}
