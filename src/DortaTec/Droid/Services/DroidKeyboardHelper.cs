/*
 * Hides the Android soft keyboard for the activity currently in front; the assembly attribute
 * registers it with the Xamarin.Forms DependencyService as the IKeyboardHelper implementation, so
 * shared code can call HideKeyboard without touching Android types.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using DortaTec.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(DortaTec.Droid.Services.DroidKeyboardHelper))]

namespace DortaTec.Droid.Services
{
    public class DroidKeyboardHelper: IKeyboardHelper
    {
        public void HideKeyboard()
        {
            // The current activity, whose window holds the keyboard; the application context is
            // never an Activity.
            var context = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            // With no current activity, the null-conditional leaves the manager null, and the
            // method does nothing.
            var inputMethodManager = context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null && context is Activity)
            {
                var activity = context as Activity;
                var token = activity.CurrentFocus?.WindowToken;
                // ImplicitOnly hides the keyboard only if the user did not open it explicitly.
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.ImplicitOnly);
                // Clearing focus from the window's root view drops focus from whichever field held
                // it.
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
