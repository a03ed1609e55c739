using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace DortaTec.Views
{
	[global::Xamarin.Forms.Xaml.XamlCompilation (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class DeviceDetailPages : global::Xamarin.Forms.CarouselPage, global::System.IDisposable, global::DortaTec.GlobalResources.ITranslator
	{
		bool disposed;
		private readonly EvdaVex.GlobalValues.JSONModels.Device internalDevice;
		
		public ToolbarItem tbRefresh = new ToolbarItem();
		public ToolbarItem tbAdd = new ToolbarItem();
		public ToolbarItem tbOk = new ToolbarItem();
		public ToolbarItem tbCancel = new ToolbarItem();  		
		
		public DeviceDetailPages ()
		{
		}

		public DeviceDetailPages (EvdaVex.GlobalValues.JSONModels.Device device)
		{
			// internalDevice must be set before CreatePage, which passes it to Model.ReadData and
			// to NewRequestPage later.
			internalDevice = device;
			CreatePage (internalDevice.Servername, internalDevice.BaseID, internalDevice.DeviceType, internalDevice.CustomerName);
			// These are static events, so they keep this page alive until Dispose unsubscribes
			// them. Only this constructor subscribes.
			StackLayoutFactory.Tab1Clicked += StackLayoutFactoryTab1Clicked;
			StackLayoutFactory.Tab2Clicked += StackLayoutFactoryTab2Clicked;
			StackLayoutFactory.Tab3Clicked += StackLayoutFactoryTab3Clicked;

			Model?.RaiseOnPropertyChanged();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DortaTec.Views.DeviceDetailPages"/> class.
		/// </summary>
		/// <param name="server">Server name</param>
		/// <param name="deviceNumber">Device identifier</param>
		/// <param name="deviceType">Device type.</param>
		/// <param name="customerName">Customer nae</param>
		public DeviceDetailPages (string server, string deviceNumber, EvdaVex.GlobalValues.Enumerations.DeviceType deviceType, string customerName)
		{ 
			CreatePage (server, deviceNumber, deviceType, customerName );
		}		

		#region Public Properties

		public string PageTitle {
			get;
			set;
		}
		/// <summary>
		/// Gets the device image depending on the state of the device
		/// </summary>
		/// <value>The device image.</value>
		public ImageSource DeviceImage {
			get { return ImageSource.FromFile (Model.DeviceDetail.DetailImage); }
		}

		public DortaTec.ViewModels.DevicePageViewModel Model {
			get;
			private set;
		}

		#endregion


		/// <summary>
		/// Ensure disposing of ressources when leaving the page.
		/// </summary>
		public void Dispose ()
		{
			Dispose (true);

			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Startes the translation for all labels on the page.
		/// </summary>
		public void StartTranslate ()
		{
			foreach (ContentPage cp in Children) {
				// The switch keys on the AutomationIds set in CreatePage. Renaming one there
				// leaves that page without its white icon.
				switch (cp.AutomationId) {
				case "DevicePage":
					// Without device detail, the state page keeps the default title from
					// CreatePage. With it, the key is built from the type, e.g. "DeviceTypeName."
					// plus the enum name.
					if (Model?.DeviceDetail != null) {
						cp.Title = (GlobalResources.ResourceContainer.AppResources ["DeviceTypeName." + Model.DeviceDetail.DeviceType].ToString ());
					}
					cp.IconImageSource = ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["State.Machine.White"]).ToString ());
					break;
				case "Alarm":
					cp.IconImageSource = ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["State.Alarm.White"]).ToString ());
					break;
				case "Request":
					cp.IconImageSource = ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["State.Request.White"]).ToString ());
					break;
				default:
					break;
				}
			}
		}

		public void AddToolbarItem (ToolbarItem item)
		{
			ToolbarItems.Add ( item );
		}

		public void RemoveToolbarItem (ToolbarItem item)
		{
			ToolbarItems.Remove ( item );
		}

		/// <summary>
		/// The call returns to the caller at the first await. Because of ConfigureAwait(false), the
		/// rest runs on pool threads, so the constructor and OnAppearing do not wait for the load.
		/// </summary>
		public async void RefreshCommand (object sender, EventArgs e)
		{
			await Task.Run ( () => 
				{
					App.MainBasePage.BaseModel.SetBusyState ( this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.LoadData"].ToString (), 10 );
					return;
				}).ConfigureAwait ( false );
			
			await Task.Run ( () => 
				{					
					var readTask = EvdaVex.GlobalValues.DataModel.FacilitiesRoot.Instance.ReadDeviceData ( Model.ServerName, Model.DeviceNumber, Model.DeviceType );
					// This blocks the pool thread so that Model holds the new data before any
					// child refresh starts.
					readTask.Wait ();

					Model.ReadData (readTask.Result);						
					return;
				}).ConfigureAwait ( false );

			// The children refresh in parallel, all sharing Model. The indices assume the order
			// state, alarm, request.
			Task.WaitAll ((new List<Task> {
				Task.Factory.StartNew(()=> 
				{ 
					// Refresh request
					((DevicePageBase)Children[2]).RefreshCommand ( Model, e ); 
				}), 
				Task.Factory.StartNew(()=> 
				{
					// Refresh alarm
					((DevicePageBase)Children[1]).RefreshCommand ( Model, e ); 
				}), 
				Task.Factory.StartNew(()=> 
				{ 
					// Refresh state
					((DevicePageBase)Children[0]).RefreshCommand ( Model, e ); 
				}) 
			}).ToArray ());	
		}


		/// <summary>
		/// Called when [appearing].
		/// </summary>
		protected override void OnAppearing ()
		{
			if (App.RefreshRequired) {
				RefreshCommand ( this, EventArgs.Empty );
				// The flag is cleared as soon as the refresh is started, not when it completes.
				App.RefreshRequired = false;
			}
			DependencyService.Get <DortaTec.Interfaces.IKeyboardHelper> ().HideKeyboard ();
			base.OnAppearing ();
		}

		/// <summary>
		/// Ensure disposing of ressources when leaving the page.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> disposing.</param>
		protected virtual void Dispose (bool disposing)
		{
			// This guard makes repeated Dispose calls do nothing.
			if (disposed) {
				return;
			}

			if (disposing) {
				// Unsubscribe events on stack layout factory to avoid memory leaks...
				StackLayoutFactory.Tab1Clicked -= StackLayoutFactoryTab1Clicked;
				StackLayoutFactory.Tab2Clicked -= StackLayoutFactoryTab2Clicked;
				StackLayoutFactory.Tab3Clicked -= StackLayoutFactoryTab3Clicked;
				// The page disposes the device passed to its constructor, so the caller must not
				// use that device afterwards. A page built from server and number holds none.
				internalDevice?.Dispose ();
			}
			disposed = true;
		}

		/// <summary>
		/// Taped event for back order.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		protected void BackCommand (object sender, EventArgs e)
		{
			SendBackButtonPressed ();
		}

		/// <summary>
		/// Taped event for cancel command.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		protected void CancelCommand (object sender, EventArgs e)
		{
			Navigation.PopModalAsync (true);
		}

		/// <summary>
		/// Adds a new alarm for this devie
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		protected async void AddCommand (object sender, EventArgs e)
		{
			await Task.Run (() => {
				App.MainBasePage.BaseModel.SetBusyState ( this, true, GlobalResources.ResourceContainer.AppResources["ActivityText.LoadData"].ToString (), 3 );
			}).ConfigureAwait (false);

			await Task.Run (() => {
				// The continuation runs on a pool thread, so page creation and navigation are sent
				// to the main thread.
				Device.BeginInvokeOnMainThread ( () => {
				var newPage = new NewRequestPage (Navigation, false, this, internalDevice, Model, null) { ParentPage = this, MainPage = Application.Current.MainPage };
				Navigation.PushAsync ( newPage );
				});
			}).ConfigureAwait (false);
		}

		/// <summary>
		/// Saves the current device
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		protected void SaveCommand (object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Creates the page.
		/// </summary>
		/// <param name="server">Server.</param>
		/// <param name="deviceNumber">Device number.</param>
		/// <param name="deviceType">Device type.</param>
		/// <param name="customerName">Customer name.</param>
		private void CreatePage (string server, string deviceNumber, EvdaVex.GlobalValues.Enumerations.DeviceType deviceType, string customerName)
		{			
			NavigationPage.SetHasNavigationBar ( this, false);
			InitializeComponent ();		
						
			Model = new DortaTec.ViewModels.DevicePageViewModel (server, deviceNumber, deviceType, customerName);
			Model.ReadData ( internalDevice );					

			var devicePage = new DevicePage (this, server , deviceNumber , deviceType , customerName, Model);
			var alarmPage = new DeviceAlarmPage (this, server , deviceNumber , deviceType , customerName, Model);
			var requestsPage = new DeviceRequestsPage (this, server , deviceNumber , deviceType , customerName, Model);

			// Add pages
			Children [0] = devicePage;
			Children [1] = alarmPage;
			Children [2] = requestsPage;

			// Set IDs
			( Children[0] ).AutomationId = "DevicePage";
			( Children[1] ).AutomationId = "Alarm";
			( Children[2] ).AutomationId = "Request";

			// Set deafult icons
			(Children [0]).IconImageSource = ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["State.Machine.Default"]).ToString ());
			(Children [1]).IconImageSource = ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["State.Alarm.Default"]).ToString ());
			(Children [2]).IconImageSource = ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["State.Request.Default"]).ToString ());

			// Set default titles
			(Children [0]).Title = (GlobalResources.ResourceContainer.AppResources ["DevicePage.Title"]).ToString ();
			(Children [1]).Title = (GlobalResources.ResourceContainer.AppResources ["DeviceAlarmPage.Title"]).ToString ();
			(Children [2]).Title = (GlobalResources.ResourceContainer.AppResources ["DeviceRequestsPage.Title"]).ToString ();

			// Sub page toolbaritems
			CreateToolbarItem ( tbOk, (FileImageSource)ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["Icon.Ok"]).ToString ()), (GlobalResources.ResourceContainer.AppResources ["Icon.Ok.Text"]).ToString (), SaveCommand );
			CreateToolbarItem ( tbAdd, (FileImageSource)ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["Icon.AddRequest"]).ToString ()), (GlobalResources.ResourceContainer.AppResources ["Icon.AddRequest.Text"]).ToString (), AddCommand );
			CreateToolbarItem ( tbRefresh, (FileImageSource)ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["Icon.Refresh"]).ToString ()), (GlobalResources.ResourceContainer.AppResources ["Icon.Refresh.Text"]).ToString (), RefreshCommand );
			CreateToolbarItem ( tbCancel, (FileImageSource)ImageSource.FromFile ((GlobalResources.ResourceContainer.AppResources ["Icon.Cancel"]).ToString ()), (GlobalResources.ResourceContainer.AppResources ["Icon.Cancel.Text"]).ToString (), CancelCommand );

			// Master pafe toolbaritems
			AddToolbarItem ( tbRefresh );   

			// Load Data for child pages
			RefreshCommand ( this, EventArgs.Empty );

			// CurrentPageChanged event
			CurrentPageChanged += DeviceDetailPageCurrentPageChanged;

			BackgroundColor = (Color)( GlobalResources.ResourceContainer.AppResources ["ZENVARELGreen"]);
			GlobalResources.Translator.Instance.RegisterPageForTranslate (this);
			// This replaces the default icons above with the white variants, and replaces the
			// state page title when device detail exists.
			StartTranslate ();			

			// Set title once again because it hasn#t updated the first time it running this function!
			if (CurrentPage != null) {
				Title = CurrentPage.Title;
			}

			// The refresh started above may still be running in the background when this resets
			// the busy state.
			Model.IsBusy = false; 
			Model.IndicatorMessage = string.Empty;
		}

		private void CreateToolbarItem (ToolbarItem item, FileImageSource image, string text, EventHandler handler)
		{
			item.Order = ToolbarItemOrder.Primary;
			item.Priority = 0;
			item.Text = text;
			item.IconImageSource = image;
			// Each call adds another handler, so configuring the same item twice would run its
			// command twice.
			item.Clicked += handler;
		}

		private void DeviceDetailPageCurrentPageChanged (object sender, EventArgs e)
		{
			// Reset title and title view for every page!
			if (CurrentPage != null) {
				Title = CurrentPage.Title;
				Model.HeaderOptions = LayoutOptions.Center;
			}

			// Every page needs to insert its own buttons to toolbar !!!
			RemoveToolbarItem ( tbAdd );

			DeviceRequestsPage requestsPage = CurrentPage as DeviceRequestsPage;
			if ( requestsPage != null ){							
				// Add button
				ToolbarItems.Insert ( 0, tbAdd );

				// These refreshes run unawaited on the thread pool. The alarm page is not
				// refreshed on a page change.
				Task.Run ( () => {
					requestsPage.RefreshCommand ( this, EventArgs.Empty );
				});
			}
			DevicePage devicePage = CurrentPage as DevicePage;
			if ( devicePage != null ){
				Task.Run ( () => {
					devicePage.RefreshCommand ( this, EventArgs.Empty );
				});
			}
		}			

		private static Element GetParent (Element child)
		{
			// This walks up until it reaches a CarouselPage or the root. A root that is not a
			// carousel is returned as well, so callers must check the type.
			if (child.Parent == null)
				return child;

			if (child is CarouselPage) {
				return child;
			}

			return GetParent (child.Parent);        
		}
		/// <summary>
		/// Shows the child page with the given index on the carousel page that holds the sender.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="index">Index of the child page.</param>
		private void SetPage (object sender, Int32 index)
		{
			// Find current ContentPage
			var cp = sender as Element;
			if (cp != null) {
				// Find CarouselPage
				Element child = GetParent (cp);
				var carouselPage = child as CarouselPage;
				if (carouselPage != null) {
					// The index must be 0 to 2, matching the three children set in CreatePage.
					carouselPage.CurrentPage = carouselPage.Children [index];
				}
			}
			Model.RaiseOnPropertyChanged();
		}

		/// <summary>
		/// Every subscribed instance receives every tab click. SetPage finds the carousel from the
		/// sender, not from this, so the carousel holding the clicked tab is the one that switches.
		/// </summary>
		private void StackLayoutFactoryTab1Clicked (object sender, EventArgs e)
		{
			SetPage ( sender, 0);
		}

		private void StackLayoutFactoryTab2Clicked (object sender, EventArgs e)
		{
			SetPage ( sender, 1);
		}

		private void StackLayoutFactoryTab3Clicked (object sender, EventArgs e)
		{
			SetPage ( sender, 2);
		}
	}
}
