/*
 * Android launcher activity that starts the Xamarin.Forms app. On each create it gathers the
 * string extras of the starting intent into App.PushValuesKeys, or those of the package launch
 * intent if there are none. It then records the screen size in density-independent units,
 * initializes Forms and loads App. After that it checks Play Services, creates the notification
 * channel, requests any runtime permissions not yet granted, and initializes Firebase once per
 * process. Permission results go to the Permissions plugin, and unhandled exceptions are written
 * to the Android debug log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Firebase;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Gms.Common;
using Android.Content;
using DortaTec.Services;
using System.Net.Http;

namespace DortaTec.Droid
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "DortaTec", Icon = "@mipmap/icon", Theme = "@style/TorleLix", MainLauncher = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Filled by UpdateNonGrantedPermissions with only the permissions still missing; OnCreate
        /// reads it to decide whether a request is needed.
        /// </summary>
        private string[] PermissionsArray { get; set; }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes the result to the Permissions plugin so its pending permission requests
            // complete; the base handler is not called.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Channel id used when the channel is created below; notifications must name this same id
        /// to land on it.
        /// </summary>
        internal static readonly string CHANNEL_ID_LOW = "com.engelglobal.engeltorlelix";
        internal static readonly string CHANNEL_NAME = "engeltorlelix_pm_low";
        /// <summary>
        /// Returns true only when Play Services reports Success. If the error is not
        /// user-resolvable the activity is also finished; a resolvable error just returns false and
        /// shows nothing. OnCreate ignores the result.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int res = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (res != ConnectionResult.Success)
            {
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(res))
                {
                    Finish();
                }
                return false;
            }
            return true;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Removed first, so a new create of the activity in the same process logs once.
            AppDomain.CurrentDomain.UnhandledException -= HandleExceptions;
            AppDomain.CurrentDomain.UnhandledException += HandleExceptions;

            // PushValuesKeys lives on App, so it outlives this activity; clearing it keeps only
            // the keys of the current launch.
            if (App.PushValuesKeys == null)
                App.PushValuesKeys = new List<KeyValuePair<string, string>>();

            if (App.PushValuesKeys != null)
            {
                App.PushValuesKeys.Clear();
            }


            if (Intent.Extras != null)
            {
                foreach (string key in Intent.Extras.KeySet())
                {
                    if (key != null)
                    {
                        var value = Intent.Extras.GetString(key);
                        App.PushValuesKeys.Add(new KeyValuePair<string, string>(key, value));
                    }
                }
            }

            // Fallback used only when the starting intent supplied no keys: the extras of the
            // package's launch intent are read instead.
            if (App.PushValuesKeys != null && App.PushValuesKeys.Count == 0)
            {
                Intent launchIntent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(global::Android.App.Application.Context.PackageName);

                if (launchIntent.Extras != null)
                {
                    foreach (string key in launchIntent.Extras.KeySet())
                    {
                        if (key != null)
                        {
                            var value = launchIntent.Extras.GetString(key);
                            App.PushValuesKeys.Add(new KeyValuePair<string, string>(key, value));
                        }
                    }
                }
            }
                

            // Pixels divided by density give density-independent units, truncated by the cast; for
            // example, 2400 px at density 3.0 gives 800.
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

            // Set before base.OnCreate and LoadApplication so Forms builds its tab bar and toolbar
            // from these layouts.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            // Flags must be set before Forms.Init for the experimental Shell, Visual and SwipeView
            // features to be enabled.
            global::Xamarin.Forms.Forms.SetFlags(new string[] { "Shell_Experimental", "Visual_Experimental", "SwipeView_Experimental" });
            Xamarin.Forms.Forms.Init(this, bundle);

            base.OnCreate(bundle);

            // Assigned before App is constructed, so the status bar helper already has an activity
            // when App's code runs.
            StatusBarApp.Droid.StatusBar.Activity = this;
            LoadApplication(new App());
            IsPlayServicesAvailable();
            CreateNotificationChannel();
            CrossCurrentActivity.Current.Init(this, bundle);
            // Runs before the request so PermissionsArray holds only missing permissions. An empty
            // array skips the request, and so does an API level below 23, where permissions are
            // granted at install.
            UpdateNonGrantedPermissions();
            try
            {
                if (this.PermissionsArray != null && this.PermissionsArray.Length != 0 && (int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    // Request code 0; the outcome arrives in OnRequestPermissionsResult.
                    AndroidX.Core.App.ActivityCompat.RequestPermissions(this, this.PermissionsArray, 0);
                }
                // If the permission request throws, this call is skipped and the exception is
                // shown in the info box instead.
                InitializeFirebase();
            }
            catch (Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }


        void CreateNotificationChannel()
        {
            // Returning early leaves older devices without a channel; posting notifications there
            // needs no channel id.
            if ((int)Android.OS.Build.VERSION.SdkInt < 26)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }
            else
            {
                // Creating a channel with an existing id does not duplicate it, so running this on
                // every create is harmless; Android keeps any settings the user changed.
                NotificationChannel channelLow = new NotificationChannel(CHANNEL_ID_LOW, CHANNEL_NAME, NotificationImportance.Default)
                {

                    Description = "Notification channel for e-connect"
                };
                channelLow.EnableLights(true);
                channelLow.EnableVibration(true);
                // Alternating off and on durations in milliseconds, starting with a 100 ms delay.
                channelLow.SetVibrationPattern(new long[] { 100, 200, 300, 400, 500, 400, 300, 200, 400 });
                channelLow.LockscreenVisibility = NotificationVisibility.Public;

                NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channelLow);
            }
        }

        private void InitializeFirebase()
        {
            try
            {
                // MessagingServer is static, so this check makes initialization happen once per
                // process even when the activity is recreated. The "[DEFAULT]" name registers it
                // as the default Firebase app.
                if (App.MessagingServer == null)
                {
                    App.MessagingServer = FirebaseApp.InitializeApp(global::Android.App.Application.Context, ECFirebaseMessagingService.GetFirebaseOptions(), "[DEFAULT]");
                }
            }
            catch (Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }

        private void UpdateNonGrantedPermissions()
        {
            try
            {
                var nonGrantedPermissions = new List<string>();
                // Each of the three permissions is checked separately; only those not granted are
                // collected.
                if (ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    nonGrantedPermissions.Add(global::Android.Manifest.Permission.WriteExternalStorage);
                }
                if (ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                {
                    nonGrantedPermissions.Add(global::Android.Manifest.Permission.Camera);
                }
                
                if (ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.MediaContentControl) != Android.Content.PM.Permission.Granted)
                {
                    nonGrantedPermissions.Add(global::Android.Manifest.Permission.MediaContentControl);
                }
                this.PermissionsArray = new string[nonGrantedPermissions.Count];

                for (int i = 0; i < nonGrantedPermissions.Count; i++)
                {
                    this.PermissionsArray.SetValue(nonGrantedPermissions[i], i);
                }
            }
            catch (Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
            }
        }

        /// <summary>
        /// The method is static, so the -= in OnCreate matches the delegate added earlier and at
        /// most one subscription stays active. The handler logs the full exception text at debug
        /// level.
        /// </summary>
        static void HandleExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            Android.Util.Log.Debug("Unhandles Error", e.ExceptionObject.ToString());
        }
    }
}
