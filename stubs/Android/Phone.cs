// Stand-in only: the state of the phone that the Android stand-in keeps (data folder, night mode,
// the picture that camera and gallery return, posted notifications, started activities).
// The phone program (stubs/Device) and the tests set and read it; Android itself has no such class.
using System;
using System.Collections.Generic;

namespace Android.Stubs
{
    public static class Phone
    {
        /// <summary>The app's private data folder (a fresh folder is a fresh install).</summary>
        public static string DataFolder { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "phone-data");

        /// <summary>Dark mode of the phone, read through Configuration.UiMode.</summary>
        public static bool NightMode { get; set; }

        /// <summary>The file that the camera and the gallery hand back; null when none was given.</summary>
        public static string PictureFile { get; set; }

        /// <summary>Screen size in pixels and density.</summary>
        public static int WidthPixels { get; set; } = 1080;
        public static int HeightPixels { get; set; } = 1920;
        public static float Density { get; set; } = 3f;

        /// <summary>Notifications posted by the app, newest last.</summary>
        public static List<Android.App.Notification> Notifications { get; } = new List<Android.App.Notification>();

        /// <summary>Permissions granted so far (all are granted when asked).</summary>
        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>Starts an activity for an intent, as Android does; set by the phone program.</summary>
        public static Action<Android.Content.Intent> StartActivity { get; set; }

        /// <summary>Lines written with Android.Util.Log.</summary>
        public static event Action<string> LogWritten;

        internal static void WriteLog(string line) => LogWritten?.Invoke(line);
    }
}
