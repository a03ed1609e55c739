// Stand-in for AndroidX (AppCompat activity, NotificationCompat, ActivityCompat/ContextCompat permissions).
// Permissions are granted when asked; notifications are posted to the phone stand-in's list.
using System.Linq;
using Android.Content;
using Android.Stubs;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Phone.GrantedPermissions)
            {
                // Only permissions granted through RequestPermissions count here; Android also
                // grants normal install-time permissions from the manifest without asking.
                return Phone.GrantedPermissions.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
            }
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>Asks for the permissions; the phone stand-in grants them and reports back to the activity.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            lock (Phone.GrantedPermissions)
            {
                Phone.GrantedPermissions.UnionWith(permissions);
            }
            // Grants everything at once with no prompt and calls back before returning, whereas
            // Android shows a dialog and calls back later.
            activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray());
        }
    }

    public static class NotificationCompat
    {
        public class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound)
            {
                notification.Sound = sound;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                notification.BigText = (style as BigTextStyle)?.Text;
                return this;
            }

            public Builder SetWhen(long when)
            {
                notification.When = when;
                return this;
            }

            public Android.App.Notification Build() => notification;
        }
    }
}
