/*
 * Builds a fixed list of five side-menu entries for a view to bind to, with each entry's icon read
 * from the app's resources by key, and provides the property-change notification used by data
 * binding.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DortaTec.GlobalResources;
using DortaTec.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DortaTec.ViewModels
{
	public class TorleLixMasterViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// The private setter means only this class can replace the collection, and it is filled
		/// once in the constructor.
		/// </summary>
		public ObservableCollection<MenuItem> MenuItems { get; private set; }

		public TorleLixMasterViewModel()
		{
			// Each entry takes its icon from a resource key, and its glyph is left empty.
			MenuItems = new ObservableCollection<MenuItem>(new[]
			{
				// Order of menu entries in UI
				new MenuItem
				{
					Icon    = ResourceContainer.AppResources["Menu.Overview.Icon"].ToString(),
					Glyph   = string.Empty,
				},
				new MenuItem
				{
					Icon    = ResourceContainer.AppResources["Menu.Request.Icon"].ToString(),
					Glyph   = string.Empty,
				},
				new MenuItem
				{
					Icon    = ResourceContainer.AppResources["Menu.Profile.Icon"].ToString(),
					Glyph   = string.Empty,
				},
				new MenuItem
				{
					Icon    = ResourceContainer.AppResources["Menu.ServerSettings.Icon"].ToString(),
					Glyph   = string.Empty,
				},
				new MenuItem
				{
					Icon    = ResourceContainer.AppResources["Menu.Logout.Icon"].ToString(),
					Glyph   = string.Empty,
				}
			});
		}

		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// With no subscribers, PropertyChanged is null and the null-conditional call does
			// nothing.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
