/*
 * Master-detail shell whose master pane is a menu list. Selecting an item highlights it, logs out
 * on the localized logout text, and then either builds the item's destination page by reflection
 * inside a coloured NavigationPage or, for logout-icon items, turns off auto logon and returns to
 * MainPage. The OverviewPage.PageLoaded event is forwarded as Loaded until Dispose unsubscribes.
 */
using System;
using DortaTec.GlobalResources;
using DortaTec.Services;
using DortaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalValues;
using MenuItem = DortaTec.ViewModels.MenuItem;

namespace DortaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class TorleLix : MasterDetailPage, IDisposable
	{
		private bool disposed = false;
		public event EventHandler Loaded;

		public TorleLix()
		{
			Master = MasterPage = new TorleLixMaster();
			// The handler is attached before SelectedItem is set, so selecting the first entry
			// goes through ListViewItemSelected.
			MasterPage.ListView.ItemSelected += ListViewItemSelected;
			MasterPage.ListView.SelectedItem = MasterPage.GetFirstMenuEntry();
			Master.BackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"];
			App.IsBusy = false;
			OverviewPage.PageLoaded += OverviewPageLoaded;
		}

		public TorleLixMaster MasterPage { get; private set; }

		/// <summary>
		/// pageType needs a public parameterless constructor. Setting IsPresented to false closes
		/// the master pane.
		/// </summary>
		public void SetExternalDetailPage(Type pageType, string title)
		{
			var page = (Page)Activator.CreateInstance(pageType);
			page.Title = title;
			var navPage = new NavigationPage(page)
			{
				BarBackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
				BarTextColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
			};
			Detail = navPage;
			IsPresented = false;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			// Unsubscribes only on the disposing path. The flag stops a second run.
			if (disposing)
			{
				OverviewPage.PageLoaded -= OverviewPageLoaded;
			}

			disposed = true;
		}

		private void OverviewPageLoaded(object sender, EventArgs e)
		{
			Loaded?.Invoke(this, EventArgs.Empty);
		}

		private void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			try
			{
				// LoadMenu stays true while the handler runs and is reset in finally, even when a
				// step throws.
				App.LoadMenu = true;
				ViewItemSelected(sender, e);
				// Non-menu selections, including the null set at the end of navigation, stop here
				// after the highlight update.
				if (!(e.SelectedItem is MenuItem item))
				{
					return;
				}

				if (item.Text == ResourceContainer.AppResources["Menu.Logout.Text"].ToString())
				{
					App.AppInstance.LoggedIn = false;
					WebRequesterFactory.DefaultWebRequester.Logout();
				}

				if (item.IsNavigation)
				{
					// The return below skips the logout-icon branch for navigation items.
					Device.BeginInvokeOnMainThread(() =>
					{
						var page = (Page)Activator.CreateInstance(item.NavigationDestination);
						page.Title = item.Title;
						var navPage = new NavigationPage(page)
						{
							BarBackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"],
							BarTextColor = (Color)ResourceContainer.AppResources["ZENVARELWhite"]
						};

						if (page is AllRequestsPage allRequestsPage)
						{
							// Data loading runs on a pool thread so page construction on the UI
							// thread is not held up.
							System.Threading.Tasks.Task.Run(async () =>
							{
								allRequestsPage.SetData();
								await allRequestsPage.ReadData();
							});
						}

						if (page is OverviewPage overviewPage)
						{
							System.Threading.Tasks.Task.Run(() =>
							{
								overviewPage.SetData();
								overviewPage.ReadData();
							});
						}

						if (page is ProfilePage)
						{
							page.Title = ResourceContainer.AppResources["Menu.Profile.Text"].ToString();
						}
						else if (page is SettingsPage)
						{
							page.Title = ResourceContainer.AppResources["Menu.ServerSettings.Text"].ToString();
						}

						// Login-switch items replace the navigation stack through PageCleaner
						// instead of setting Detail.
						if (item.IsLoginSwitch)
						{
							PageCleaner.ClearNavigationStack(this, page, true);
						}
						else
						{
							Detail = navPage;
							IsPresented = false;
						}

						// Clearing the selection lets the same item be chosen again. This
						// re-enters the handler with null.
						MasterPage.ListView.SelectedItem = null;
					});
					return;
				}

				// Case-insensitive suffix match on the icon. The setting is saved before MainPage
				// replaces this shell.
				if (item.Icon.EndsWith("logout.png", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Instance.SetValue("Server.AutoLogOn", false);
					Settings.Instance.Save();
					if (Parent is App app)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							MainPage.TimerEnabled = true;
							app.MainPage = MainPage.MainPageInstance;
						});
					}
				}
			}
			finally
			{
				App.LoadMenu = false;
			}
		}

		private void ViewItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Every listed item is reset to the green line colour, and then only the selected one
			// is set to grey.
			if (MasterPage.ListView.SelectedItem is MenuItem selectedItem)
			{
				if (MasterPage.ListView.ItemsSource is System.Collections.Generic.IEnumerable<MenuItem> items)
				{
					foreach (var item in items)
					{
						if (item != null)
						{
							item.LineBackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGreen"];
						}
					}

					selectedItem.LineBackgroundColor = (Color)ResourceContainer.AppResources["ZENVARELGrey20"];
				}
			}
		}
	}
}
