/*
 * Reports Android's current light or dark mode as a Theme, registered with the Xamarin.Forms
 * DependencyService. The asynchronous method wraps the synchronous result in an already completed
 * task.
 */
using DortaTec.Interfaces;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Evironment.Services.EnvironmentAndroid))]

namespace Evironment.Services
{
    public class EnvironmentAndroid : IEnvironment
    {
        public Task<Theme> GetOperatingSystemThemeAsync() => Task.FromResult(GetOperatingSystemTheme());

        public Theme GetOperatingSystemTheme()
        {
            // Devices below API level 8 skip the check and always get Light.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Froyo)
            {
                // NightMask keeps only the night bits of the configuration's UiMode and drops the
                // mode-type bits, so the switch compares night values alone.
                var uiModeFlags = Android.Content.Res.UiMode.NightMask & Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.Resources.Configuration.UiMode;
                switch (uiModeFlags)
                {
                    case Android.Content.Res.UiMode.NightUndefined:
                    case Android.Content.Res.UiMode.NightNo:
                        return Theme.Light;
                    case Android.Content.Res.UiMode.NightYes:
                        return Theme.Dark;
                }
                // An undefined night mode gives the light theme; any other value throws.
                throw new NotSupportedException($"UiMode {uiModeFlags} not supported");
            }
            return Theme.Light;
        }
    }
}
