using System.Threading.Tasks;

namespace DortaTec.Interfaces
{
	/// <summary>
	/// Reads the light or dark theme set in the operating system.
	/// </summary>
	public interface IEnvironment
	{
		/// <summary>
		/// Gets the operating system theme.
		/// </summary>
		Theme GetOperatingSystemTheme();
		/// <summary>
		/// Gets the operating system theme async.
		/// </summary>
		Task<Theme> GetOperatingSystemThemeAsync();
	}

	public enum Theme
	{
		Light,
		Dark
	}
}
