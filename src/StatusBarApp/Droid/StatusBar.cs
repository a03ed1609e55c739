/*
 * Android IStatusBar registered through DependencyService; GetHeight always returns -25, whatever
 * the device.
 */
using Android.App;
using DortaTec.GlobalValues;
using DortaTec.Interfaces;
using EvdaVex.GlobalValues;
using Xamarin.Forms;

[assembly: Dependency(typeof(StatusBarApp.Droid.StatusBar))]
namespace StatusBarApp.Droid
{
    public class StatusBar : IStatusBar
    {
        public static Activity Activity { get; set; }

        public int GetHeight()
        {
            return -25;
        }
    }
}
