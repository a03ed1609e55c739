// Stand-in for the Android platform bindings (Android.*) as the app calls them.
// They hold plain state and draw nothing; Android.Stubs.Phone is the phone behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Stubs;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string MediaContentControl = "android.permission.MEDIA_CONTENT_CONTROL";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public interface IJavaObject : IDisposable
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Froyo = 8,
        M = 23,
        O = 26,
        Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always Q (29) in this stub, whereas Android reports the running device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public interface IBinder
    {
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out object value) ? value as string : null;

        public ICollection<string> KeySet() => values.Keys.ToList();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int HeightPixels { get; set; }
        public int WidthPixels { get; set; }
    }

    public static class Log
    {
        /// <summary>
        /// Always returns 0 here; Android's Log.d returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            Phone.WriteLog(tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        public Uri(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => new Android.Net.Uri("content://settings/system/" + type.ToString().ToLowerInvariant());
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextFlagNoSuggestions = 524288,
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Returns a new empty Intent for any package name, whereas Android returns null when the
        /// package has no launch activity.
        /// </summary>
        public Android.Content.Intent GetLaunchIntentForPackage(string packageName) => new Android.Content.Intent();
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode
    {
        NightUndefined = 0,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }

    public class AssetManager : Java.Lang.Object
    {
    }

    public class Configuration : Java.Lang.Object
    {
        public UiMode UiMode => Phone.NightMode ? UiMode.NightYes : UiMode.NightNo;
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();

        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics
        {
            Density = Phone.Density,
            HeightPixels = Phone.HeightPixels,
            WidthPixels = Phone.WidthPixels,
        };
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
        ClearTop = 67108864,
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        public abstract Android.Content.Res.AssetManager Assets { get; }
        public abstract Android.Content.PM.PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Android.Content.Res.Resources Resources { get; }
        public abstract Java.Lang.Object GetSystemService(string name);
    }

    public class ContextWrapper : Context
    {
        private static readonly Android.App.NotificationManager notificationManager = new Android.App.NotificationManager();
        private static readonly Android.Views.InputMethods.InputMethodManager inputMethodManager = new Android.Views.InputMethods.InputMethodManager();
        private static readonly Android.Content.Res.Resources resources = new Android.Content.Res.Resources();

        public override Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
        public override Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public override string PackageName => "com.engelglobal.engeltorlelix";
        public override Android.Content.Res.Resources Resources => resources;

        /// <summary>
        /// Only the notification and input-method names give a service here; all other names give
        /// null, unlike Android, which provides many system services.
        /// </summary>
        public override Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return notificationManager;
                case InputMethodService:
                    return inputMethodManager;
                default:
                    return null;
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public Intent()
        {
        }

        /// <summary>
        /// The context is ignored and the Type itself is stored as Component, whereas Android
        /// builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>The activity class the intent starts.</summary>
        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Android.OS.Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras = Extras ?? new Android.OS.Bundle();
            Extras.PutString(name, value);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}
