// Stand-in for Android.App, Android.Views and Android.Widget as the app calls them: plain objects that hold state.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Stubs;

namespace Android.App
{
    public enum ActionBarNavigationMode
    {
        Standard = 0,
        List = 1,
        Tabs = 2,
    }

    public class ActionBar : Java.Lang.Object
    {
        public ActionBarNavigationMode NavigationMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    /// <summary>The application context.</summary>
    public class Application : ContextWrapper
    {
        public static Context Context { get; set; } = new Application();
    }

    public class Activity : ContextWrapper
    {
        public ActionBar ActionBar { get; } = new ActionBar();

        public Android.Views.View CurrentFocus { get; set; }

        public Intent Intent { get; set; } = new Intent();

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Only marks the activity as finishing; Android would also run OnPause, OnStop and
        /// OnDestroy and remove the activity, none of which happens here.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>Runs the lifecycle calls Android makes when it starts the activity.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnStart();
            OnResume();
        }

        /// <summary>Hands a new intent to a running activity, as Android does for a singleTop activity.</summary>
        public void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }
    }

    public class Service : ContextWrapper
    {
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string BigText { get; set; }
        public int SmallIcon { get; set; }
        public bool AutoCancel { get; set; }
        public long When { get; set; }
        public Android.Net.Uri Sound { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public int Id { get; set; }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public bool LightsEnabled { get; private set; }
        public bool VibrationEnabled { get; private set; }
        public long[] VibrationPattern { get; private set; }
        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableLights(bool lights) => LightsEnabled = lights;

        public void EnableVibration(bool vibration) => VibrationEnabled = vibration;

        public void SetVibrationPattern(long[] pattern) => VibrationPattern = pattern;
    }

    public class NotificationManager : Java.Lang.Object
    {
        public static Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // The stored channel with the same id is replaced outright, and the dictionary is
            // static, so every manager shares it; Android keeps the first channel's importance and
            // other user settings when a channel is created again, and updates only its name and
            // description.
            Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            // A notification with the same id replaces the shown one.
            lock (Phone.Notifications)
            {
                // The notification is posted even when no channel with its ChannelId was created,
                // whereas Android 8 and later does not show such a notification.
                Phone.Notifications.RemoveAll(n => n.Id == id);
                notification.Id = id;
                Phone.Notifications.Add(notification);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// Ignores requestCode and flags and always makes a new object; Android gives back the
        /// existing pending intent for an equal intent and request code, and with UpdateCurrent
        /// replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

        /// <summary>Starts what the pending intent names, as a tap on its notification does.</summary>
        public void Send()
        {
            Phone.StartActivity?.Invoke(Intent);
        }
    }
}

namespace Android.Views
{
    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Android.Graphics.Drawables.Drawable Background { get; private set; }

        public Android.Graphics.Color BackgroundColor { get; private set; }

        public TextAlignment TextAlignment { get; set; }

        public Android.OS.IBinder WindowToken => null;

        public bool IsFocused { get; private set; }

        public void ClearFocus()
        {
            IsFocused = false;
        }

        public void SetBackground(Android.Graphics.Drawables.Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            BackgroundColor = color;
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        /// <summary>
        /// Always true, so touches are never filtered; Android returns false when the window is
        /// obscured and the view filters touches when obscured.
        /// </summary>
        public virtual bool OnFilterTouchEventForSecurity(MotionEvent e) => true;

        public virtual bool OnGenericMotionEvent(MotionEvent e) => false;

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            IsFocused = gainFocus;
        }

        /// <summary>Attaches the view to the (stand-in) window.</summary>
        public void PerformAttach() => OnAttachedToWindow();
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View(Android.App.Application.Context);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public Android.Views.GravityFlags Gravity { get; set; }
        public string Hint { get; set; }
        public Android.Graphics.Color HintTextColor { get; private set; }
        public Android.Text.InputTypes InputType { get; private set; }
        public bool SelectAllOnFocus { get; private set; }
        public bool SingleLine { get; private set; }
        public Android.Graphics.Typeface Typeface { get; set; }

        public void SetHintTextColor(Android.Graphics.Color color) => HintTextColor = color;

        public void SetRawInputType(Android.Text.InputTypes type) => InputType = type;

        public void SetSelectAllOnFocus(bool selectAllOnFocus) => SelectAllOnFocus = selectAllOnFocus;

        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class AbsListView : Android.Views.ViewGroup
    {
        public AbsListView(Context context) : base(context)
        {
        }

        public Android.Graphics.Color CacheColorHint { get; set; }

        public int Selector { get; private set; }

        public void SetSelector(int resId) => Selector = resId;
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }
    }
}
