// Stand-in for Android starting the app: finds the launcher activity by its [Activity(MainLauncher = true)]
// mark, creates it with an intent and runs its lifecycle on the main thread, and starts the activity
// that a tapped notification's intent names.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Stubs;

namespace Device
{
    public static class Launcher
    {
        public static Activity Current { get; private set; }

        /// <summary>The activity Android starts from the home screen.</summary>
        public static Type LauncherActivity()
        {
            return typeof(DortaTec.App).Assembly.GetTypes().Single(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
        }

        /// <summary>Starts the launcher activity with the given extras (on the main thread).</summary>
        public static void Launch(IEnumerable<KeyValuePair<string, string>> extras)
        {
            var intent = new Intent(Application.Context, LauncherActivity());
            foreach (var extra in extras)
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            Start(intent);
        }

        /// <summary>Starts the activity an intent names (a standard activity is created anew).</summary>
        public static void Start(Intent intent)
        {
            Phone.StartActivity = i => MainThread.Post(() => Start(i));
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Current = activity;
            activity.PerformCreate(null);
        }
    }
}
