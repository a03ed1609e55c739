/*
 * Shows a service request for one device as a grouped list of rows. It is either an editable form
 * for a new request or a read-only view of an existing request with its comments. The constructor
 * fills the view model, and CreateControl builds the list from GetData. GetData refills the shared
 * models collection, which RefreshModel, the delete handlers and the attachment code also work on.
 * OnAppearing takes the static cell events and toolbar items, and OnDisappearing releases them
 * unless preventPagePop is set during an attachment action. Attachments go from the dialog through
 * FinishAttachment and SetPhotoData; sending retries up to three times, and a comment starts a
 * timer that reloads the request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using DortaTec.Controls;
using DortaTec.GlobalResources;
using DortaTec.Interfaces;
using DortaTec.Services;
using DortaTec.ViewModels;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues.JSONModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = EvdaVex.GlobalValues.JSONModels.Device;

namespace DortaTec.Views
{
	/// <summary>
	/// The page is editable or read-only depending on readOnlyPage. That flag decides which toolbar
	/// items appear, which rows GetData builds and whether the contact fields are prefilled from
	/// the profile.
	/// </summary>
	public class NewRequestPage : DevicePageBase
	{
		/// <summary>
		/// The three toolbar items are built once in the constructor. OnAppearing and
		/// OnDisappearing add and remove them, and the Contains checks keep any item from being
		/// added twice.
		/// </summary>
		private readonly ToolbarItem tbComment = new ToolbarItem();
		private readonly ToolbarItem tbSend = new ToolbarItem();
		private readonly ToolbarItem tbFinished = new ToolbarItem();
		/// <summary>
		/// These are the row view models of the list. GetData clears and refills the collection,
		/// and its grouping by Key becomes ItemsSource, so RefreshModel, AttachmentDelete and the
		/// delete-visibility handlers change the same objects the list displays.
		/// </summary>
		private readonly ObservableCollection<RequestCelllViewModel> models = new ObservableCollection<RequestCelllViewModel>();
		/// <summary>
		/// SendComment starts this timer after a comment. The elapsed handler stops it before doing
		/// anything, so each comment causes exactly one reload two seconds later.
		/// </summary>
		private readonly Timer refreshTimer = new Timer();
		private CustomEventListView listView;
		private Request requestData;
		/// <summary>
		/// This is true while FinishAttachment runs. OnAppearing then skips its subscription and
		/// toolbar work, and OnDisappearing releases nothing, so camera or picker screens covering
		/// the page leave its handlers and toolbar in place.
		/// </summary>
		private bool preventPagePop;
		/// <summary>
		/// These are the full-screen editor panels that OnEditorFocused builds on iOS for the error
		/// description row (1) and the action row (2). Once built, a panel is only shown and hidden
		/// again, not rebuilt.
		/// </summary>
		private StackLayout stackFiller1;
		private StackLayout stackFiller2;
		/// <summary>
		/// ShowMessageInPage builds this confirmation panel. It is kept so that a later call shows
		/// the hidden frame again instead of adding a second one.
		/// </summary>
		private Frame messageFrame = null;

		private Editor editor;
		private INavigation externNavigation;
		/// <summary>
		/// This is the cell whose add button was tapped last. FinishAttachment passes it to
		/// OnEditorFocused and EditorUnfocused to hide and restore the list around the attachment
		/// action.
		/// </summary>
		private RequestViewXamlCell lastTappedCell = null;
		private CustomEditor lastTappedEditor = null;
		/// <summary>
		/// The field is static, so it is shared by every instance. While one FinishAttachment call
		/// is running, any further call returns at once.
		/// </summary>
		private static bool runningFinishing = false;

		/// <summary>
		/// Server, base id, type and customer name are all taken from the device itself before
		/// chaining to the full constructor.
		/// </summary>
		public NewRequestPage(INavigation navigation, bool isreadOnly, DeviceDetailPages parent, Device device, DevicePageViewModel model, Request request)
			: this(navigation, isreadOnly, parent, device, device.Servername, device.BaseID, device.DeviceType, device.CustomerName, model, request)
		{
		}

		/// <summary>
		/// The order matters here. The view model is read before it is cast to requestModel and
		/// filled with comments, and for read-only pages SetRequest runs before FinishDataLoaded
		/// adds a placeholder for an empty comment list. Any exception is shown in a message box
		/// instead of being thrown, so the page can end up partly set up.
		/// </summary>
		public NewRequestPage(INavigation navigation, bool isreadOnly, DeviceDetailPages parent, Device device, string server, string deviceNumber, DeviceType deviceType, string customerName, DevicePageViewModel model, Request request = null)
			: base(parent, server, deviceNumber, deviceType, customerName, new NewRequestViewModel(server, deviceNumber, deviceType, customerName), isreadOnly)
		{
			try
			{
				Device = device;
				externNavigation = navigation;

				NavigationPage.SetHasNavigationBar(this, false);
				requestData = request;

				// Key holds the request id. RefreshCommand uses it to find the request's comments
				// again, and OnDisappearing resets it to empty.
				if (requestData != null)
				{
					Key = requestData.Id;
				}

				// inits the toolbar items
				CreateToolbarItem(tbSend, (FileImageSource)ImageSource.FromFile(ResourceContainer.AppResources["Icon.Send"].ToString()), ResourceContainer.AppResources["Icon.Send.Text"].ToString(), ValidateAndSendRequest);
				CreateToolbarItem(tbComment, (FileImageSource)ImageSource.FromFile(ResourceContainer.AppResources["Icon.AddComment"].ToString()), ResourceContainer.AppResources["Icon.AddComment.Text"].ToString(), AddComment);
				CreateToolbarItem(tbFinished, (FileImageSource)ImageSource.FromFile(ResourceContainer.AppResources["Icon.Ok"].ToString()), ResourceContainer.AppResources["Icon.Ok.Text"].ToString(), FinishedRequest);

				// ReadData fills the view model that the base built from the constructor
				// arguments, using the parent model's device detail, before it is cast to
				// NewRequestViewModel.
				ViewModel.ReadData(model.DeviceDetail);
				requestModel = (NewRequestViewModel)ViewModel;
				if (requestModel.Comments == null)
				{
					requestModel.Comments = new ObservableCollection<Comment>();
				}

				// The list is cleared before copying, so comments left in the view model from an
				// earlier request don't mix with this one's.
				requestModel.Comments.Clear();
				if (requestData != null && requestData.Comments != null)
				{
					foreach (var comment in requestData.Comments)
					{
						requestModel.Comments.Add(comment);
					}
				}

				requestModel.IsTabVisible = false;
				requestModel.IsCaptionVisible = true;
				requestModel.IsRequestsVisible = true;
				BindingContext = ViewModel;
				if (readOnlyPage)
				{
					SetRequest(requestData);
				}

				FinishDataLoaded();

				refreshTimer.Elapsed += RefreshTimerElapsed;
				// The interval is 2000 ms. The timer is only configured here and is first started
				// by SendComment.
				refreshTimer.Interval = 2000;
			}
			catch (Exception exc)
			{
				InfoBox.DefaultBox.ShowMessage(exc);
			}
		}

		/// <summary>
		/// RefreshCommand reads this property. When it is a DeviceDetailPages, that page refreshes
		/// before this one reloads its comments.
		/// </summary>
		public Page ParentPage { get; set; }

		public Page MainPage { get; set; }

		/// <summary>
		/// Gets the data store it is an readonly object
		/// </summary>
		/// <value>The state of the data.</value>
		public List<object> DataStore { get; private set; }

		/// <summary>
		/// RefreshTimerElapsed passes Device to ViewModel.ReadData after reloading from the server;
		/// when it is null, that step is skipped.
		/// </summary>
		public Device Device { get; set; }

		/// <summary>
		/// Copies the request's fields into the view model and makes it non-editable; a null
		/// request leaves everything untouched. StartTranslate then sets the title, and on an
		/// editable page fills any empty contact fields from the profile settings.
		/// </summary>
		public void SetRequest(Request request)
		{
			if (request == null)
			{
				return;
			}

			requestModel.RequestID = request.Id;
			requestModel.IsEditable = false;
			requestModel.IsTabVisible = false;
			requestModel.IsCaptionVisible = true;
			requestModel.IsRequestsVisible = true;
			requestModel.StartTimeText = request.StartTime;
			requestModel.ContactName = request.ContactName;
			requestModel.ContactTelephone = request.ContactData;
			requestModel.MachineState = request.StateDescription;
			requestModel.ErrorDescription = request.ErrorDescription;
			requestModel.CounteractiveMeasures = request.ActionDescription;
			requestModel.KeyLabelText = request.KeyLabelText;

			if (request.ParentDevice != null)
			{
				requestModel.DeviceName = request.ParentDevice.BaseName;
			}

			BindingContext = ViewModel;
			StartTranslate();
		}

		/// <summary>
		/// Subscribes the handler with +=, so calling this twice for one item would run the handler
		/// twice. The constructor calls it once per item.
		/// </summary>
		protected void CreateToolbarItem(ToolbarItem item, FileImageSource image, string text, EventHandler handler)
		{
			item.Order = ToolbarItemOrder.Primary;
			item.Priority = 0;
			item.Text = text;
			item.IconImageSource = image;
			item.Clicked += handler;
		}

		public override void StartTranslate()
		{
			base.StartTranslate();

			Title = ResourceContainer.AppResources["NewRequest.Title"].ToString();

			// Only an editable page is prefilled from the stored profile name and telephone. A
			// read-only request keeps the contact values it came with, even when they are empty.
			if (!readOnlyPage)
			{
				if (string.IsNullOrEmpty(requestModel.ContactName))
				{
					requestModel.ContactName = EvdaVex.TorleLixBase.Settings.Instance.GetString("Profile.Name", "");
				}

				if (string.IsNullOrEmpty(requestModel.ContactTelephone))
				{
					requestModel.ContactTelephone = EvdaVex.TorleLixBase.Settings.Instance.GetString("Profile.Telefon", "");
				}
			}
		}

		/// <summary>
		/// Lets the parent page refresh first. Then, on the main thread, it rebuilds the comment
		/// list from the first request in RequestsRoot whose Id matches Key. When RequestsRoot
		/// holds no request list at all, the device detail's requests are cleared instead.
		/// </summary>
		public override void RefreshCommand(object sender, EventArgs e)
		{
			if (ParentPage is DeviceDetailPages devDetailpage)
			{
				devDetailpage.RefreshCommand(requestModel, EventArgs.Empty);
			}

			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					ViewModel.Comments.Clear();

					if (RequestsRoot.Instance.Requests != null)
					{
						foreach (var request in RequestsRoot.Instance.Requests)
						{
							if (request.Id == Key)
							{
								// A matching request without comments ends the search with an
								// empty list, so FinishDataLoaded then adds its placeholder
								// comment.
								if (request.Comments == null)
								{
									break;
								}

								foreach (var comment in request.Comments)
								{
									ViewModel.Comments.Add(comment);
								}

								break;
							}
						}
					}
					else
					{
						ViewModel.DeviceDetail.Requests.Clear();
					}

					FinishDataLoaded();
				}
				catch (Exception exc)
				{
					InfoBox.DefaultBox.ShowMessage(exc);
				}
			});
		}

		/// <summary>
		/// Walks the rows in order. Once an attachment row has been seen, the attachment button row
		/// after it gets the only-one text and stops being an add button; with no attachment row
		/// before it, the button returns to add mode. The loop ends at the button row, so rows
		/// after it get no property change here.
		/// </summary>
		public void RefreshModel(bool raiseAllPropertyChanged = false)
		{
			bool isAttachmentFound = false;
			foreach (var model in models)
			{
				if (model.CellType == RequestLineType.Attachment && model.CellType == RequestLineType.Attachment)
				{
					isAttachmentFound = true;
				}
				else if (model.Binding == RequestBinding.Attachment && model.CellType == RequestLineType.Button)
				{
					if (isAttachmentFound)
					{
						model.IsAddButton = false;
						model.Text1 = ResourceContainer.AppResources["NewRequest.Dokument.OnlyOne"].ToString();
					}
					else
					{
						model.IsAddButton = true;
						model.Text1 = ResourceContainer.AppResources["NewRequest.Dokument"].ToString();
					}

					break;
				}
				else if (raiseAllPropertyChanged)
				{
					model.RaiseAllPropertyChanged();
				}
				else
				{
					model.OnPropertyChanged(nameof(model.IsAddButton));
				}
			}

			// Reassigning ItemsSource with freshly grouped rows makes the list redraw.
			// AttachmentDelete relies on this after removing a row.
			if (raiseAllPropertyChanged && listView != null)
			{
				var data = models.GroupBy(member => member.Key).ToArray();
				listView.ItemsSource = data;
			}
		}

		/// <summary>
		/// Adds a single placeholder comment with the empty-list text when there are no comments.
		/// The placeholder lives in the same collection as real comments and is cleared with them
		/// on every refresh.
		/// </summary>
		protected override void FinishDataLoaded()
		{
			try
			{
				base.FinishDataLoaded();

				if (ViewModel.Comments == null)
				{
					ViewModel.Comments = new ObservableCollection<Comment>();
				}

				if (ViewModel.Comments.Count == 0)
				{
					var placeholder = new Comment() { Data = ResourceContainer.AppResources["List.EmptyData"].ToString() };
					ViewModel.Comments.Add(placeholder);
				}
			}
			catch (Exception exc)
			{
				InfoBox.DefaultBox.ShowMessage(exc);
			}
		}

		protected override void OnAppearing()
		{
			// While preventPagePop is set, only the list refresh below runs. An editable page
			// shows the send item; a read-only page shows the finish and comment items.
			if (!preventPagePop)
			{
				base.OnAppearing();
				DependencyService.Get<IKeyboardHelper>().HideKeyboard();

				if (!readOnlyPage)
				{
					if (!ToolbarItems.Contains(tbSend))
					{
						ToolbarItems.Add(tbSend);
					}
				}
				else
				{
					if (!ToolbarItems.Contains(tbFinished))
					{
						ToolbarItems.Add(tbFinished);
					}

					if (!ToolbarItems.Contains(tbComment))
					{
						ToolbarItems.Add(tbComment);
					}
				}

				// The cell events are static, so this page takes them while it is shown and gives
				// them up in OnDisappearing; each handler is removed before it is added again, so a
				// repeated appearance runs it once.
				RequestViewXamlCell.PickerOnSelectedIndexChanged -= RequestViewXamlCellPickerOnSelectedIndexChanged;
				RequestViewXamlCell.OnShowDelete -= OnShowDeleteChanged;
				RequestViewXamlCell.OnHideDelete -= OnHideDeleteChanged;
				RequestViewXamlCell.EntryDelete -= AttachmentDelete;
				RequestViewXamlCell.EntryOnUnFocused -= OnEditorUnFocused;

				RequestViewXamlCell.PickerOnSelectedIndexChanged += RequestViewXamlCellPickerOnSelectedIndexChanged;
				RequestViewXamlCell.OnShowDelete += OnShowDeleteChanged;
				RequestViewXamlCell.OnHideDelete += OnHideDeleteChanged;
				RequestViewXamlCell.EntryDelete += AttachmentDelete;
				RequestViewXamlCell.EntryOnUnFocused += OnEditorUnFocused;

				// The focus event is used only on iOS, where OnEditorFocused covers the list with
				// a full-screen editor.
				if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
				{
					RequestViewXamlCell.EntryOnFocused -= OnEditorFocused;
					RequestViewXamlCell.EntryOnFocused += OnEditorFocused;
				}

				RequestViewXamlCell.OnAddTapped -= RequestOnAddTapped;
				RequestViewXamlCell.OnAddTapped += RequestOnAddTapped;
			}

			// The list is refreshed now and again 500 ms later on the main thread. The delayed
			// task is not awaited, so OnAppearing returns before it runs.
			Task.Run(async () =>
			{
				await Task.Delay(500).ConfigureAwait(false);
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					RefreshModel(true);
				});
			}).ConfigureAwait(false);

			RefreshModel(true);
		}

		protected override void OnDisappearing()
		{
			// The release work is queued on the main thread rather than done at once. With
			// preventPagePop set nothing is released, so an attachment screen that covers the page
			// leaves its toolbar and handlers intact.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				if (!preventPagePop)
				{
					Key = string.Empty;

					// The static attachment and cell events are unsubscribed here so this page no
					// longer receives dialog results or the rows of later pages after it leaves.
					ActivityScreenBase.OnFinishedAttachmentInput -= FinishAttachment;
					RequestViewXamlCell.PickerOnSelectedIndexChanged -= RequestViewXamlCellPickerOnSelectedIndexChanged;
					RequestViewXamlCell.OnShowDelete -= OnShowDeleteChanged;
					RequestViewXamlCell.OnHideDelete -= OnHideDeleteChanged;
					RequestViewXamlCell.EntryDelete -= AttachmentDelete;
					RequestViewXamlCell.EntryOnUnFocused -= OnEditorUnFocused;
					RequestViewXamlCell.EntryOnFocused -= OnEditorFocused;
					RequestViewXamlCell.OnAddTapped -= RequestOnAddTapped;
					BaseModel.IsAddAttachmentScreen = false;
					if (!readOnlyPage)
					{
						ToolbarItems.Remove(tbSend);
					}
					else
					{
						ToolbarItems.Remove(tbFinished);
						ToolbarItems.Remove(tbComment);
					}

					base.OnDisappearing();
				}
			});
		}

		/// <summary>
		/// The list height follows the app's screen height minus 115 on each size change. Before
		/// CreateControl has built the list, nothing is set.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			if (listView != null)
			{
				listView.HeightRequest = App.ScreenHeight - 115;
			}
		}

		protected override void EntryUnFocused(object sender, FocusEventArgs e)
		{
			// The picker's ClassId tells the two dropdowns apart: the equipment picker stores the
			// machine index, and any other picker stores the state index.
			if (sender is Picker picker)
			{
				if (picker.ClassId == RequestBinding.Equipment.ToString())
				{
					requestModel.SelectedMachineIndex = picker.SelectedIndex;
				}
				else
				{
					requestModel.SelectedStateIndex = picker.SelectedIndex;
				}
			}

			base.EntryUnFocused(sender, e);
		}

		/// <summary>
		/// The index argument is ignored and 4 is passed to the base. The list is built on the main
		/// thread and wrapped in DetailStack, which the message panel and the iOS editor panels
		/// hide and show.
		/// </summary>
		protected override void CreateControl(int index)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"];
				base.CreateControl(4);

				// erstellt die lokale Instanz
				CreateListView();

				var detailStack = new StackLayout
				{
					Margin = new Thickness(0, 2, 0, 0),
					BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"],
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				detailStack.Children.Add(listView);
				DetailStack = detailStack;

				AddListToStack();
			});
		}

		/// <summary>
		/// Returns true as soon as the refresh is started. The comment update inside RefreshCommand
		/// is queued on the main thread and may not be finished yet.
		/// </summary>
		protected bool RefreshNow()
		{
			RefreshCommand(this, EventArgs.Empty);
			return true;
		}

		private void CreateListView()
		{
			// RowHeight -1 with HasUnevenRows lets each row size itself. Rows are grouped by Key
			// with one header cell per group, and every cell binds against requestModel.
			listView = new CustomEventListView(ListViewCachingStrategy.RecycleElement)
			{
				Style = StyleContainer.ZenvarelRequestsListView,
				Margin = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowHeight = -1,

				IsVisible = true,
				BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"],
				ItemTemplate = new DataTemplate(typeof(RequestViewXamlCell)),
				GroupHeaderTemplate = new DataTemplate(typeof(GroupRequestPageCell)),
				SeparatorColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"],
				SeparatorVisibility = SeparatorVisibility.Default,
				HasUnevenRows = true,
				IsGroupingEnabled = true,
				SelectionMode = ListViewSelectionMode.None,
				BindingContext = requestModel,
				ItemsSource = GetData(requestData)
			};
		}

		/// <summary>
		/// Subscribes the tap handler once for each new list. CreateControl must have set
		/// DetailStack before this runs.
		/// </summary>
		private void AddListToStack()
		{
			listView.ItemTapped += OnEntryTapped;

			DetailStack.WidthRequest = App.ScreenWidth - 3;

			AddContentStack(DetailStack);
		}

		private void RequestOnAddTapped(object sender, EventArgs e)
		{
			// Only a cell sender is remembered, so any other sender keeps the previous
			// lastTappedCell while the dialog still opens.
			if (sender is RequestViewXamlCell cell)
			{
				lastTappedCell = cell;
			}

			AddAttachment(sender, e);
		}

		/// <summary>
		/// Erzeugt die Darzustellenden Daten
		/// </summary>
		/// <returns>The data.</returns>
		private IGrouping<string, RequestCelllViewModel>[] GetData(Request requestData, bool refreshingNew = false)
		{
			// Rebuilds the rows in a fixed order: the equipment dropdown (only without a device
			// number), the start time (only when read-only), contact name, telephone, state, error
			// description, action, each attachment, the add button on an editable page, then each
			// comment. With refreshingNew the rows get no request data because showData stays
			// null, but attachments still come from requestData.
			models.Clear();

			Request showData = null;

			if (!refreshingNew)
			{
				showData = requestData;
			}

			if (showData != null)
			{
				requestModel.MachineState = showData.StateDescription;
			}

			// With a device number, the device is looked up and its name stored, and a request
			// without a ParentDevice gets this device. Without a number, the user picks the
			// equipment from a dropdown row.
			if (!string.IsNullOrEmpty(deviceNumber))
			{
				var machine = FacilitiesRoot.Instance.GetDeviceByDeviceNumber(deviceNumber);
				if (showData != null && showData.ParentDevice == null)
				{
					showData.ParentDevice = machine;
				}

				requestModel.DeviceName = machine != null ? machine.BaseName : string.Empty;
			}
			else
			{
				models.Add(new RequestCelllViewModel(ViewModel, 1, ResourceContainer.AppResources["NewRequest.Header.Equipment"].ToString(), new RequestViewModel(showData), true, RequestLineType.Dropdown, RequestBinding.Equipment, null, !readOnlyPage, requestModel.DeviceName, "", "", null));
			}

			if (readOnlyPage)
			{
				models.Add(new RequestCelllViewModel(ViewModel, 2, ResourceContainer.AppResources["NewRequest.Header.Time"].ToString(), new RequestViewModel(showData), false, RequestLineType.Text, RequestBinding.StartTime, null, !readOnlyPage, requestModel.StartTimeText, "", "", null));
			}

			models.Add(new RequestCelllViewModel(ViewModel, 3, ResourceContainer.AppResources["NewRequest.Header.ContactData"].ToString(), new RequestViewModel(showData), true, RequestLineType.Text, RequestBinding.ContactData, null, !readOnlyPage, requestModel.ContactName, "", "", null));
			models.Add(new RequestCelllViewModel(ViewModel, 4, ResourceContainer.AppResources["NewRequest.Header.ContactData"].ToString(), new RequestViewModel(showData), true, RequestLineType.Text, RequestBinding.Telefon, null, !readOnlyPage, requestModel.ContactTelephone, "", "", null));
			models.Add(new RequestCelllViewModel(ViewModel, 5, ResourceContainer.AppResources["NewRequest.Header.State"].ToString(), new RequestViewModel(showData), true, RequestLineType.Dropdown, RequestBinding.State, null, !readOnlyPage, requestModel.MachineState, "", "", null));
			models.Add(new RequestCelllViewModel(ViewModel, 6, ResourceContainer.AppResources["NewRequest.Header.Infos"].ToString(), new RequestViewModel(showData), true, RequestLineType.Editor, RequestBinding.ErrorDescription, null, !readOnlyPage, requestModel.ErrorDescription ?? string.Empty, "", "", null));
			models.Add(new RequestCelllViewModel(ViewModel, 7, ResourceContainer.AppResources["NewRequest.Header.Infos"].ToString(), new RequestViewModel(showData), false, RequestLineType.Editor, RequestBinding.Doing, null, !readOnlyPage, requestModel.CounteractiveMeasures ?? string.Empty, "", "", null));
			// The second constructor argument runs 1 to 7 for the fixed rows and continues from 8.
			// For example, on an editable page two attachments take 8 and 9, the button takes 10
			// and the first comment takes 11.
			int listCount = 8;
			if (requestData != null && requestData.Attachments != null)
			{
				foreach (var attachment in requestData.Attachments)
				{
					models.Add(new RequestCelllViewModel(ViewModel, listCount, ResourceContainer.AppResources["NewRequest.Header.Attachments"].ToString(), new RequestViewModel(showData), false, RequestLineType.Attachment, RequestBinding.Attachment, attachment, !readOnlyPage, "", "", "", null));
					listCount++;
				}
			}

			if (!readOnlyPage)
			{
				// The button's add flag is true only while the request has no attachments.
				// RefreshModel keeps it in step after later additions and deletions.
				models.Add(new RequestCelllViewModel(ViewModel, listCount, ResourceContainer.AppResources["NewRequest.Header.Attachments"].ToString(), new RequestViewModel(showData), false, RequestLineType.Button, RequestBinding.Attachment, null, requestData == null || requestData.Attachments == null || requestData.Attachments.Count < 1, "", "", "", null));
				listCount++;
			}

			if (showData != null && showData.Comments != null)
			{
				foreach (var comment in showData.Comments)
				{
					// Each comment is wrapped as a Comment-type attachment carrying the comment as
					// its data. Its cell type is Comment, so the delete handlers, which look for
					// Attachment cells, pass over it.
					Attachment attachment = new Attachment(string.Empty, AttachmentType.Comment) { Source = null, Data = comment };
					models.Add(new RequestCelllViewModel(ViewModel, listCount, ResourceContainer.AppResources["NewRequest.Header.Comments"].ToString(), new RequestViewModel(showData), false, RequestLineType.Comment, RequestBinding.Attachment, attachment, !readOnlyPage, comment.DateTimeValue, comment.User, comment.Data, null));
					listCount++;
				}
			}

			return models.GroupBy(member => member.Key).ToArray();
		}

		/// <summary>
		/// On the main thread, removes the send item and replaces the list with a framed header,
		/// message and OK button. The frame's colours are bound to the page's binding context. When
		/// a hidden frame from an earlier call exists, that frame is shown again and the controls
		/// built in this call are not used.
		/// </summary>
		private void ShowMessageInPage(string header, string text)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				ToolbarItems.Remove(tbSend);

				var headerLabel = new Label
				{
					Style = StyleContainer.ZenvarelRequestProfileLabel,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					Margin = new Thickness(10, 0, 10, 0),
					FontSize = 16,
					TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"],
					Text = header,
				};

				var messageLabel = new Label
				{
					Style = StyleContainer.ZenvarelRequestProfileLabel,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					Margin = new Thickness(10, 15, 10, 0),
					FontSize = 16,
					TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"],
					Text = text,
				};

				var okButton = new Button { Margin = new Thickness(0, 50, 0, 0), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Text = ResourceContainer.AppResources["Global.OK"].ToString() };
				okButton.Clicked += MessageClose;

				var messageStack = new StackLayout
				{
					Margin = new Thickness(0, 2, 0, 0),
					BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"],
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};

				messageStack.Children.Add(headerLabel);
				messageStack.Children.Add(messageLabel);
				messageStack.Children.Add(okButton);

				var frame = new Frame
				{
					Margin = new Thickness(15, 10, 15, 10),
					Content = messageStack
				};

				frame.SetBinding(VisualElement.BackgroundColorProperty, "IndicatorBackground");
				frame.SetBinding(Frame.BorderColorProperty, "IndicatorBorder");

				if (messageFrame != null && !messageFrame.IsVisible)
				{
					messageFrame.IsVisible = true;
				}
				else
				{
					messageFrame = frame;
					AddContentStack(messageFrame);
				}

				DetailStack.IsVisible = false;
			});
		}

		/// <summary>
		/// Restores the list, hides the message and closes the page through PageCleaner.
		/// </summary>
		private void MessageClose(object sender, EventArgs e)
		{
			DetailStack.IsVisible = true;
			messageFrame.IsVisible = false;
			PageCleaner.CloseNavigationPage(this);
		}

		/// <summary>
		/// On iOS only, covers the list with a panel holding a caption, an Editor prefilled from
		/// the row and a tall spacer, for the error description and action rows. Equipment and
		/// unknown bindings return before the list is hidden.
		/// </summary>
		private void OnEditorFocused(object sender, FocusEventArgs e)
		{
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
			{
				lastTappedEditor = e.VisualElement as CustomEditor;

				if (sender is RequestViewXamlCell cell)
				{
					if (cell.BindingContext is RequestCelllViewModel row)
					{
						// The send item is removed only when the toolbar holds more than one item.
						// EditorUnfocused adds it back when it is missing.
						if (ToolbarItems.Count > 1)
						{
							ToolbarItems.Remove(tbSend);
						}

						editor = new Editor
						{
							Style = StyleContainer.ZenvarelRequestEditor,
							BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"],
							AutoSize = EditorAutoSizeOption.TextChanges,
							Margin = new Thickness(10, 5, 10, 10),
							PlaceholderColor = (Color)ResourceContainer.AppResources["ZENVARELGrey80"],
							Placeholder = row.PlaceholderText,
							Text = row.Text1
						};

						editor.BindingContext = row;
						editor.Unfocused += EditorUnfocused;

						Label editCaption = new Label
						{
							Style = StyleContainer.ZenvarelRequestProfileLabel,
							VerticalTextAlignment = TextAlignment.Center,
							HorizontalTextAlignment = TextAlignment.Start,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand,
							Margin = new Thickness(10, 0, 10, 0),
							FontSize = 12,
							WidthRequest = 50,
							HeightRequest = 50,
							TextColor = (Color)ResourceContainer.AppResources["ZENVARELBlack"],
							Text = row.PlaceholderText.Replace("*", ""),
						};

						Label editSpacer = new Label
						{
							Style = StyleContainer.ZenvarelRequestProfileLabel,
							VerticalTextAlignment = TextAlignment.Center,
							HorizontalTextAlignment = TextAlignment.Start,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand,
							Margin = new Thickness(10, 500, 10, 0),
							FontSize = 12,
							HeightRequest = 100,
							MinimumHeightRequest = 100,
							Text = " ",
						};

						var detailRow = new StackLayout
						{
							Margin = new Thickness(0, 2, 0, 0),
							BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELLightGrey"],
							Orientation = StackOrientation.Vertical,
							HorizontalOptions = LayoutOptions.Fill,
							VerticalOptions = LayoutOptions.Fill
						};

						detailRow.Children.Add(editCaption);

						// The caption goes in first, so Children[1] is always the Editor that the
						// switch below gives focus to.
						detailRow.Children.Add(editor);
						detailRow.Children.Add(editSpacer);

						switch (row.Binding)
						{
							case RequestBinding.ErrorDescription:
							{
								if (stackFiller1 != null && !stackFiller1.IsVisible)
								{
									stackFiller1.IsVisible = true;
								}
								else
								{
									stackFiller1 = detailRow;
									AddContentStack(stackFiller1);
								}

								stackFiller1.Focus();
								stackFiller1.Children[1].Focus();
								break;
							}

							case RequestBinding.Doing:
							{
								if (stackFiller2 != null && !stackFiller2.IsVisible)
								{
									stackFiller2.IsVisible = true;
								}
								else
								{
									stackFiller2 = detailRow;
									AddContentStack(stackFiller2);
								}

								stackFiller2.Focus();
								stackFiller2.Children[1].Focus();
								break;
							}

							case RequestBinding.Equipment:
							{
								return;
							}

							// An attachment row hides the list without adding any panel.
							// FinishAttachment uses this to cover the list during an attachment
							// action, and EditorUnfocused shows the list again.
							case RequestBinding.Attachment:
							{
								break;
							}

							default:
							{
								return;
							}
						}

						DetailStack.IsVisible = false;
					}
				}
			}
		}

		/// <summary>
		/// Uses the row of the last Editor built, not the sender. It shows the list and send item
		/// again on the main thread, copies the editor text back for the two text bindings and
		/// hides the matching panel.
		/// </summary>
		private void EditorUnfocused(object sender, FocusEventArgs e)
		{
			if (editor?.BindingContext is RequestCelllViewModel row)
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					if (!ToolbarItems.Contains(tbSend))
					{
						ToolbarItems.Add(tbSend);
					}

					DetailStack.IsVisible = true;
				});

				if (row.Binding == RequestBinding.Doing || row.Binding == RequestBinding.ErrorDescription)
				{
					// The text is copied only when the focus event comes from an Editor. When
					// FinishAttachment passes the page as the element, nothing is copied.
					if (e.VisualElement is Editor editor)
					{
						row.Text1 = editor.Text;
					}
				}

				switch (row.Binding)
				{
					case RequestBinding.ErrorDescription:
					{
						stackFiller1.IsVisible = false;
						break;
					}

					case RequestBinding.Doing:
					{
						stackFiller2.IsVisible = false;
						break;
					}

					case RequestBinding.Equipment:
					case RequestBinding.Attachment:
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Marks a row valid once its text is not empty. An empty text leaves IsValid as it was, so
		/// this handler never sets it back to false.
		/// </summary>
		private void OnEditorUnFocused(object sender, FocusEventArgs e)
		{
			if (sender is RequestViewXamlCell cell)
			{
				if (cell.BindingContext is RequestCelllViewModel row)
				{
					if (!string.IsNullOrEmpty(row.Text1))
					{
						row.IsValid = true;
					}
				}
			}
		}

		/// <summary>
		/// Looks only at the first attachment row in models and changes it only for swipe event
		/// args. Any other args stop the search without a change.
		/// </summary>
		private void OnShowDeleteChanged(object sender, EventArgs e)
		{
			foreach (var model in models)
			{
				if (model.Binding == RequestBinding.Attachment && model.CellType == RequestLineType.Attachment)
				{
					if (!(e is SwipedEventArgs) && !(e is CustomSwipeEventArgs))
					{
						break;
					}

					model.ShowDelete = true;
					return;
				}
			}
		}

		/// <summary>
		/// Works like OnShowDeleteChanged, with the same first-row and swipe rules, but hides the
		/// delete control.
		/// </summary>
		private void OnHideDeleteChanged(object sender, EventArgs e)
		{
			foreach (var model in models)
			{
				if (model.Binding == RequestBinding.Attachment && model.CellType == RequestLineType.Attachment)
				{
					if (!(e is SwipedEventArgs) && !(e is CustomSwipeEventArgs))
					{
						break;
					}

					model.ShowDelete = false;
					return;
				}
			}
		}

		private void OnNextPageChanged(object sender, EventArgs e)
		{
			var nextRequest = pageModel.Requests[0];

			for (int i = 0; i < pageModel.Requests.Count - 1; i++)
			{
				if (pageModel.Requests[i].Id == requestData.Id)
				{
					nextRequest = pageModel.Requests[i + 1];
					break;
				}
			}

			NavigateTo(nextRequest);
		}

		private void OnPreviousPageChanged(object sender, EventArgs e)
		{
			var previousRequest = pageModel.Requests[pageModel.Requests.Count - 1];

			for (int i = pageModel.Requests.Count - 1; i > 0; i--)
			{
				if (pageModel.Requests[i].Id == requestData.Id)
				{
					previousRequest = pageModel.Requests[i - 1];
					break;
				}
			}

			NavigateTo(previousRequest);
		}

		private void NavigateTo(Request request)
		{
			if (readOnlyPage)
			{
				requestData = request;
				Key = requestData.Id;
				SetRequest(requestData);

				listView.ItemsSource = GetData(requestData);
				requestModel.RaiseOnPropertyChanged();
			}
		}

		/// <summary>
		/// Finds the tapped row by reference in models and removes the attachment with the same
		/// Source from both the view model and the request. It then removes the row, and
		/// RefreshModel(true) redraws and puts the button back in add mode when no attachment row
		/// is left.
		/// </summary>
		private void AttachmentDelete(object sender, ItemTappedEventArgs e)
		{
			if (e.Item is RequestCelllViewModel row)
			{
				for (var i = 0; i < models.Count; i++)
				{
					if (models[i] == row)
					{
						Attachment foundAttachment = null;
						foreach (var image in requestModel.Attachments)
						{
							if (image.Source == row.Data.Source)
							{
								foundAttachment = image;
								break;
							}
						}

						if (foundAttachment != null)
						{
							requestModel.Attachments.Remove(foundAttachment);
							requestData?.Attachments?.Remove(foundAttachment);
						}

						models.Remove(models[i]);
						break;
					}
				}

				// The redraw runs even when the row is not found in models.
				RefreshModel(true);
			}
		}

		private void RequestViewXamlCellPickerOnSelectedIndexChanged(object sender, EventArgs e)
		{
			// A selected item updates the device name or the machine state. A null selection is
			// set back to the stored value for that picker.
			if (sender is Picker picker)
			{
				if (picker.SelectedItem != null)
				{
					// ClassId holds the row's binding as its enum name, as EntryUnFocused reads it.
					if (picker.ClassId == RequestBinding.Equipment.ToString())
					{
						requestModel.DeviceName = picker.SelectedItem.ToString();
					}
					else
					{
						if (string.IsNullOrEmpty(requestModel.MachineState) || !requestModel.MachineState.Equals(picker.SelectedItem.ToString()))
						{
							requestModel.MachineState = picker.SelectedItem.ToString();
						}
					}
				}
				else
				{
					if (picker.ClassId == RequestBinding.Equipment.ToString())
					{
						picker.SelectedItem = requestModel.DeviceName;
					}
					else
					{
						picker.SelectedItem = requestModel.MachineState;
					}
				}
			}
		}

		/// <summary>
		/// Tapping the button row opens the attachment dialog only while the view model holds no
		/// attachments. Tapping an attachment row toggles its delete control.
		/// </summary>
		private void OnEntryTapped(object sender, ItemTappedEventArgs e)
		{
			if (e != null)
			{
				if (e.Item is RequestCelllViewModel row)
				{
					if (row.CellType == RequestLineType.Button)
					{
						if (requestModel.Attachments.Count < 1)
						{
							AddAttachment(row, EventArgs.Empty);
						}
						else
						{
							BaseModel.SetBusyState(this, true, "Sollte nicht hier landen!", 10);
						}
					}

					if (row.CellType == RequestLineType.Attachment)
					{
						row.ShowDelete = !row.ShowDelete;
					}
				}
			}
		}

		/// <summary>
		/// Erzeugt ein neues Bild;
		/// Vorsicht: Wird das Bild nicht benötigt muss es gelöscht werden!
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">EventArgs.</param>
		private async Task CreatePhoto(object sender, EventArgs e)
		{
			// Takes a photo through PhotoService and passes its path to SetPhotoData; without a
			// file, the camera failure message is shown instead. Because of ConfigureAwait(false),
			// SetPhotoData can run off the main thread, and it queues its UI work through
			// AddPreviewData.
			BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.CreateData"].ToString(), 10);

			var file = await PhotoService.MakePhoto().ConfigureAwait(false);
			if (file != null)
			{
				SetPhotoData(file.Path);
			}
			else
			{
				BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["AttachmentDialog.CameraFailed"].ToString(), 3);
			}
		}

		private async Task CreateVideo(object sender, EventArgs e)
		{
			// Works like CreatePhoto but records a video and stores it with the Video type,
			// showing the video failure message when no file comes back.
			BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.CreateData"].ToString(), 10);

			var file = await PhotoService.MakeVideo().ConfigureAwait(false);
			if (file != null)
			{
				SetPhotoData(file.Path, AttachmentType.Video);
			}
			else
			{
				BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["AttachmentDialog.VideoFailed"].ToString(), 3);
			}
		}

		private async Task GetVideo(object sender, EventArgs e)
		{
			// Picks an existing video. When none is returned, no message is shown and the busy
			// state stays until FinishAttachment's finally clears it.
			BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.CreateData"].ToString(), 10);

			var file = await PhotoService.GetVideo().ConfigureAwait(false);
			if (file != null)
			{
				SetPhotoData(file.Path, AttachmentType.Video);
			}
		}

		private async Task<string> GetPhoto(object sender, EventArgs e)
		{
			// Waits for the photo picker through ContinueWith. The path stays empty unless the
			// task completed, only a non-empty path is stored, and the path (or empty) is
			// returned.
			BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.CreateData"].ToString(), 10);

			string file = string.Empty;
			await PhotoService.GetPhoto().ContinueWith(t =>
			{
				if (t.IsCompleted)
				{
					file = t.Result;
				}

				t.Dispose();
			}, TaskScheduler.Default);

			if (!string.IsNullOrEmpty(file))
			{
				SetPhotoData(file);
			}

			return file;
		}

		/// <summary>
		/// Creates the request and its attachment list when they are missing, so a new, unsent
		/// request can collect attachments, then appends the file and rebuilds the list.
		/// App.ReadingLocked is true only for this span and is reset in finally even on an
		/// exception. An empty file name adds nothing.
		/// </summary>
		private void SetPhotoData(string fileName, AttachmentType type = AttachmentType.Photo)
		{
			try
			{
				App.ReadingLocked = true;

				if (!string.IsNullOrEmpty(fileName))
				{
					if (requestData == null)
					{
						requestData = new Request();
					}

					if (requestData.Attachments == null)
					{
						requestData.Attachments = new CustomList<Attachment>();
					}

					requestData.Attachments.Add(new Attachment(fileName, type));
					// Passing true as refreshingNew gives the rebuilt rows no request data.
					// AddPreviewData then fills each new row from the old row with the same
					// binding.
					AddPreviewData(true);
				}
			}
			finally
			{
				App.ReadingLocked = false;
			}
		}

		/// <summary>
		/// On the main thread, builds new rows and calls SetData on each with the first old row of
		/// the same binding, then swaps ItemsSource. For example, the new error description row is
		/// given the old error description row, so typed values are carried over when a photo is
		/// added.
		/// </summary>
		private void AddPreviewData(bool refreshData = false)
		{
			// The try covers only the queuing; an exception inside the queued action is not caught
			// here.
			try
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					var oldItems = listView.ItemsSource;
					var newItems = GetData(requestData, refreshData);

					foreach (var newGroup in newItems)
					{
						if (newGroup == null)
						{
							continue;
						}

						foreach (var model in newGroup)
						{
							bool dataFound = false;
							foreach (object entry in oldItems)
							{
								if (entry is IGrouping<string, RequestCelllViewModel> oldGroup)
								{
									foreach (var oldRow in oldGroup)
									{
										if (oldRow.Binding == model.Binding)
										{
											dataFound = true;
											model.SetData(oldRow);
											break;
										}
									}
								}

								if (dataFound)
								{
									break;
								}
							}

							model.RaiseAllPropertyChanged();
						}
					}

					listView.ItemsSource = newItems;
					requestModel.RaiseOnPropertyChanged();
				});
			}
			catch (Exception exc)
			{
				InfoBox.DefaultBox.ShowMessage(exc);
			}
		}

		/// <summary>
		/// Pops the page from the navigation passed to the constructor, on the main thread, so
		/// Finish can call it from a background task.
		/// </summary>
		private void ClosePage(object sender, EventArgs e)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				externNavigation.PopAsync();
			});
		}

		/// <summary>
		/// Validates the current rows. A valid form sets the send busy state and calls SendRequest;
		/// an invalid one shows the data-error message. As an async void handler it has no caller
		/// to pass exceptions to, so they are shown here.
		/// </summary>
		private async void ValidateAndSendRequest(object sender, EventArgs e)
		{
			try
			{
				var valid = requestModel.Validate(models);

				if (valid)
				{
					await Task.Run(() =>
					{
						BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["Global.SendRequest"].ToString(), 0);
					}).ConfigureAwait(false);
					// This may run off the main thread after ConfigureAwait(false); SendRequest
					// queues its own work on the main thread.
					SendRequest(sender, e);
				}
				else
				{
					BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["RequestDialog.DataError"].ToString(), 3);
				}
			}
			catch (Exception exc)
			{
				InfoBox.DefaultBox.ShowMessage(exc);
			}
		}

		/// <summary>
		/// Tries the send up to three times, 250 ms apart, and stops at the first true result. For
		/// example, false, then an exception, then true ends after the third attempt with success.
		/// Success sets App.RefreshRequired and shows the confirmation panel; three failures show
		/// the failure message. The try catches only queuing errors.
		/// </summary>
		private void SendRequest(object sender, EventArgs e)
		{
			bool ok = false;
			try
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
				{
					await Task.Run(() =>
					{
						BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["Global.SendRequest"].ToString(), 15);
					}).ConfigureAwait(false);

					for (int i = 0; i < 3; i++)
					{
						await requestModel.SendRequest()
							.ContinueWith(t =>
							{
								// Only a task that ran to completion has a result; a failed send
								// counts as not sent and is tried again.
								if (t.Status == TaskStatus.RanToCompletion)
								{
									ok = t.Result;
								}

								t.Dispose();
							}, TaskScheduler.Default);

						if (ok)
						{
							break;
						}

						await Task.Delay(250);
					}

					BaseModel.SetBusyState(this, false, string.Empty, 0);
					if (ok)
					{
						App.RefreshRequired = true;
						ShowMessageInPage(ResourceContainer.AppResources["Global.SendOKHeader"].ToString(), ResourceContainer.AppResources["Global.SendOKLong"].ToString());
					}
					else
					{
						BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["Global.SendNOK"].ToString(), 5);
					}
				});
			}
			catch (Exception exc)
			{
				InfoBox.DefaultBox.ShowMessage(exc);
			}
		}

		/// <summary>
		/// Removing before adding means repeated taps leave one subscription, and FinishAttachment
		/// removes it again on its first call.
		/// </summary>
		private void AddAttachment(object sender, EventArgs e)
		{
			ActivityScreenBase.OnFinishedAttachmentInput -= FinishAttachment;
			ActivityScreenBase.OnFinishedAttachmentInput += FinishAttachment;

			requestModel.ShowAttachmentDialog(sender);
		}

		private void DeleteAttachment(object sender, EventArgs e)
		{
			ActivityScreenBase.OnFinishedAttachmentInput -= FinishAttachment;
			ActivityScreenBase.OnFinishedAttachmentInput += FinishAttachment;

			requestModel.ShowDeleteAttachmentDialog(sender);
		}

		/// <summary>
		/// Uses the same remove-then-add pattern for the note dialog, whose result goes to
		/// SendComment.
		/// </summary>
		private void AddComment(object sender, EventArgs e)
		{
			ActivityScreenBase.OnFinishedNoteInput -= SendComment;
			ActivityScreenBase.OnFinishedNoteInput += SendComment;

			BaseModel.OpenInputDialog(this, true, ResourceContainer.AppResources["ProcessDialog.Comment.Text"].ToString(), ResourceContainer.AppResources["Global.AddCommentCaption"].ToString());
		}

		/// <summary>
		/// Opens the note dialog for finishing the request. Finish receives the entered text and
		/// unsubscribes itself.
		/// </summary>
		private void FinishedRequest(object sender, EventArgs e)
		{
			ActivityScreenBase.OnFinishedNoteInput -= Finish;
			ActivityScreenBase.OnFinishedNoteInput += Finish;

			BaseModel.OpenInputDialog(this, false, ResourceContainer.AppResources["ProcessDialog.Input.Text"].ToString(), ResourceContainer.AppResources["Global.FinishRequestCaption"].ToString());
		}

		/// <summary>
		/// Unsubscribes itself, shows the transfer busy state and sends a non-empty note as a
		/// comment. A cancelled or empty note only clears the busy state, but the finally still
		/// runs, so the refresh timer starts either way. A server error is shown and does not stop
		/// the timer.
		/// </summary>
		private void SendComment(object sender, string notice, bool canceled)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					// The id is read before any await, so the comment goes to the request that was
					// shown when the dialog closed.
					string requestID = requestModel.RequestID;

					ActivityScreenBase.OnFinishedNoteInput -= SendComment;
					await Task.Run(() =>
					{
						Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
						{
							BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.DataTransfer"].ToString(), 0);
						});
					}).ConfigureAwait(false);

					if (canceled || string.IsNullOrEmpty(notice))
					{
						BaseModel.SetBusyState(this, false, string.Empty, 0);
						return;
					}

					try
					{
						await WebRequesterFactory.DefaultWebRequester.AddComment(requestID, notice).ConfigureAwait(false);
					}
					catch (Exception exc)
					{
						InfoBox.DefaultBox.ShowMessage(exc);
					}
				}
				catch (Exception exc)
				{
					InfoBox.DefaultBox.ShowMessage(exc);
				}
				finally
				{
					BaseModel.SetBusyState(this, false, string.Empty, 0);
					BaseModel.IsSendBusy = false;

					refreshTimer.Start();
				}
			});
		}

		/// <summary>
		/// Stops the timer so it fires only once. Off the main thread it reloads facilities, the
		/// machine or device and its requests, then copies the matching request's comments into the
		/// view model. The list is rebuilt on the main thread from requestData with those comments.
		/// </summary>
		private void RefreshTimerElapsed(object sender, ElapsedEventArgs e)
		{
			refreshTimer.Stop();
			Task.Run(async () =>
			{
				await WebRequesterFactory.DefaultWebRequester.ReadFacilities(true).ConfigureAwait(false);
				// Machines and other device types are read through different server calls.
				if (deviceType == DeviceType.Machine)
				{
					await WebRequesterFactory.DefaultWebRequester.ReadMachine(serverName, deviceNumber, true).ConfigureAwait(false);
				}
				else
				{
					await WebRequesterFactory.DefaultWebRequester.ReadDevice(serverName, deviceNumber, true).ConfigureAwait(false);
				}

				await WebRequesterFactory.DefaultWebRequester.ReadRequests(serverName, deviceNumber).ConfigureAwait(false);

				if (Device != null)
				{
					ViewModel.ReadData(Device);
				}

				// The comments are cleared and refilled on the background thread; only the list
				// rebuild is queued on the main thread.
				ViewModel.Comments.Clear();

				var reqID = requestModel.RequestID;
				foreach (var request in RequestsRoot.Instance.Requests)
				{
					if (request.Comments != null && reqID == request.Id)
					{
						foreach (var comment in request.Comments)
						{
							requestModel.Comments.Add(comment);
						}

						break;
					}
				}

				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					requestData.Comments = requestModel.Comments.ToList();
					listView.ItemsSource = GetData(requestData, false);

					RefreshModel(true);

					requestModel.RaiseOnPropertyChanged();
				});
			});
		}

		/// <summary>
		/// Unsubscribes itself first, and runningFinishing makes a second call return while one is
		/// running. preventPagePop is held for the whole run. A cancel closes the dialog and
		/// returns; otherwise OnEditorFocused hides the list, the chosen action runs and
		/// EditorUnfocused shows the list again.
		/// </summary>
		private async void FinishAttachment(object sender, string notice, bool canceled)
		{
			ActivityScreenBase.OnFinishedAttachmentInput -= FinishAttachment;
			if (runningFinishing)
			{
				return;
			}

			try
			{
				runningFinishing = true;
				preventPagePop = true;
				if (canceled || string.IsNullOrEmpty(notice))
				{
					BaseModel.SetBusyState(this, false, string.Empty, 0);
				}

				BaseModel.IsAddAttachmentScreen = false;
				BaseModel.CloseDialog();

				if (canceled)
				{
					return;
				}

				OnEditorFocused(lastTappedCell, new FocusEventArgs(this, true));

				// Notice 1 takes a photo, 2 picks a photo, 3 records a video, 4 picks a video and
				// 5 deletes an attachment row. Any other value only refreshes.
				switch (notice)
				{
					case "1":
						await CreatePhoto(this, EventArgs.Empty);
						break;

					case "2":
						await GetPhoto(this, EventArgs.Empty);
						break;

					case "3":
						await CreateVideo(this, EventArgs.Empty);
						break;

					case "4":
						await GetVideo(this, EventArgs.Empty);
						break;

					case "5":
						// The inner break leaves only the current group, so the row chosen is the
						// first attachment row of the last group that has one.
						RequestCelllViewModel row = null;
						foreach (var item in listView.ItemsSource)
						{
							if (item is IGrouping<string, RequestCelllViewModel> group)
							{
								foreach (RequestCelllViewModel candidate in group.ToArray())
								{
									if (candidate.Binding == RequestBinding.Attachment && candidate.CellType == RequestLineType.Attachment)
									{
										row = candidate;
										break;
									}
								}
							}
						}

						if (row != null)
						{
							// The row is wrapped as tapped-item args so AttachmentDelete can be
							// reused. It reads only Item, so the -1 index is not used.
							var args = new ItemTappedEventArgs(row, row, -1);
							AttachmentDelete(this, args);
						}

						break;
				}

				EditorUnfocused(lastTappedCell, new FocusEventArgs(this, true));

				// Passing false means property changes only with no new ItemsSource;
				// AddPreviewData has already swapped it after a new attachment.
				RefreshModel(false);
				requestModel.RaiseOnPropertyChanged();
			}
			catch (Exception exc)
			{
				BaseModel.SetBusyState(this, true, exc.Message, 2);
				InfoBox.DefaultBox.ShowMessage(exc);
			}
			finally
			{
				// The view model's attachments are replaced by the request's list after every
				// action, which holds the photos and videos added by SetPhotoData.
				if (requestData != null)
				{
					requestModel.Attachments = requestData.Attachments;
				}

				BaseModel.SetBusyState(this, false, string.Empty, 0);
				preventPagePop = false;
				runningFinishing = false;
			}
		}

		private void OnReturnFromRecordStopInput(object sender, string text, bool cancel)
		{
			ActivityScreenBase.OnFinishedRecordStopInput -= OnReturnFromRecordStopInput;
		}

		/// <summary>
		/// Unsubscribes itself and sets the App refresh flags even when cancelled. Unless
		/// cancelled, it asks the server to finish the request with the note, or empty text when
		/// there is none. On success it stores the id in App.RemovedRequestID and pops the page; on
		/// failure it shows the failure message. IsSendBusy is reset at once, before the server
		/// answers.
		/// </summary>
		private void Finish(object sender, string notice, bool canceled)
		{
			ActivityScreenBase.OnFinishedNoteInput -= Finish;
			App.RequestListChanged = true;
			App.RefreshRequired = true;

			preventPagePop = false;
			Task.Run(() =>
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					BaseModel.CloseDialog();
					BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.DataTransfer"].ToString(), 10);
				});
			}).ConfigureAwait(false);

			try
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
				{
					if (canceled)
					{
						return;
					}

					// The server call runs on a pool thread, so ClosePage queues the pop on the
					// main thread itself.
					bool finished = await Task.Run(async () =>
					{
						string id = requestModel.RequestID;
						string txt = string.IsNullOrEmpty(notice) ? string.Empty : notice;

						// The page records the removed id and closes only when the server
						// finished the request.
						if (!await WebRequesterFactory.DefaultWebRequester.FinishRequest(id, txt))
						{
							return false;
						}

						App.RemovedRequestID = id;
						ClosePage(this, EventArgs.Empty);
						return true;
					}).ConfigureAwait(false);

					if (!finished)
					{
						BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["Global.SendNOK"].ToString(), 5);
						return;
					}

					await Task.Run(() =>
					{
						BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.LoadData"].ToString(), 10);
					});
				});
			}
			catch (Exception exc)
			{
				Task.Run(() =>
				{
					BaseModel.SetBusyState(this, false, string.Empty, 1);
				}).ConfigureAwait(false);

				InfoBox.DefaultBox.ShowMessage(exc);
			}
			finally
			{
				BaseModel.IsSendBusy = false;
			}
		}

		private void CancelClicked(object sender, EventArgs e)
		{
			requestModel.ContactName = string.Empty;
			requestModel.ContactTelephone = string.Empty;
			requestModel.CounteractiveMeasures = string.Empty;
			requestModel.ErrorDescription = string.Empty;

			requestModel.MachineState = string.Empty;

			requestModel.IsVisibleRow1 = true;
			requestModel.IsVisibleRow2 = true;
			requestModel.IsVisibleRow3 = true;
			requestModel.IsVisibleRow4 = true;
			requestModel.IsVisibleRow5 = true;
		}

		private void PageLoaded(object sender, EventArgs e)
		{
		}
	}
}
