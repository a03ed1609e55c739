// Stand-in for Google Play services and Firebase Cloud Messaging: Play services are available,
// InitializeApp hands the app a token (kept in the phone's data folder) through the messaging
// service that the app declares with [Service] and [IntentFilter], and Deliver passes a message
// that the phone stand-in sends to that service, as Firebase does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Stubs;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always Success here; on a device without current Play services the real call returns an
        /// error code.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>
        /// True for any error code, while Play services reports only some errors as user
        /// resolvable.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => errorCode != ConnectionResult.Success;
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        public Task(System.Threading.Tasks.Task<object> result)
        {
            Result = result;
        }

        internal System.Threading.Tasks.Task<object> Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static async System.Threading.Tasks.Task<T> AsAsync<T>(this Android.Gms.Tasks.Task task)
        {
            return (T)await task.Result;
        }
    }
}

namespace Firebase
{
    public class FirebaseOptions : Java.Lang.Object
    {
        public string ApplicationId { get; private set; }
        public string ApiKey { get; private set; }
        public string DatabaseUrl { get; private set; }
        public string StorageBucket { get; private set; }
        public string ProjectId { get; private set; }
        public string GcmSenderId { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly FirebaseOptions options = new FirebaseOptions();

            public Builder SetApplicationId(string value)
            {
                options.ApplicationId = value;
                return this;
            }

            public Builder SetApiKey(string value)
            {
                options.ApiKey = value;
                return this;
            }

            public Builder SetDatabaseUrl(string value)
            {
                options.DatabaseUrl = value;
                return this;
            }

            public Builder SetStorageBucket(string value)
            {
                options.StorageBucket = value;
                return this;
            }

            public Builder SetProjectId(string value)
            {
                options.ProjectId = value;
                return this;
            }

            public Builder SetGcmSenderId(string value)
            {
                options.GcmSenderId = value;
                return this;
            }

            public FirebaseOptions Build() => options;
        }
    }

    public class FirebaseApp : Java.Lang.Object
    {
        private static readonly Dictionary<string, FirebaseApp> apps = new Dictionary<string, FirebaseApp>();

        private FirebaseApp(string name, FirebaseOptions options)
        {
            Name = name;
            Options = options;
        }

        public string Name { get; }

        public FirebaseOptions Options { get; }

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options, string name)
        {
            lock (apps)
            {
                if (apps.ContainsKey(name))
                {
                    throw new InvalidOperationException($"FirebaseApp name {name} already exists!");
                }
                apps[name] = new FirebaseApp(name, options);
            }
            // Like Firebase, the token reaches the messaging service on its own thread.
            string token = Iid.FirebaseInstanceId.Instance.Token;
            // Runs on every InitializeApp, even when the stored token is unchanged; Firebase calls
            // OnNewToken only when a token is generated or refreshed.
            System.Threading.Tasks.Task.Run(() => Messaging.FirebaseMessaging.CreateService()?.OnNewToken(token));
            return apps[name];
        }
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult
    {
        string Token { get; }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        private class Result : Java.Lang.Object, IInstanceIdResult
        {
            public string Token { get; set; }
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The token of this installation, kept in the phone's data folder.</summary>
        public string Token
        {
            get
            {
                string file = Path.Combine(Phone.DataFolder, "firebase.token");
                lock (this)
                {
                    if (!File.Exists(file))
                    {
                        Directory.CreateDirectory(Phone.DataFolder);
                        File.WriteAllText(file, "fcm-" + Guid.NewGuid().ToString("N"));
                    }
                    return File.ReadAllText(file).Trim();
                }
            }
        }

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<object>(new Result { Token = Token }));
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(string from, IDictionary<string, string> data, Notification notification = null)
        {
            From = from;
            Data = data;
            notificationPart = notification;
        }

        private readonly Notification notificationPart;

        public IDictionary<string, string> Data { get; }

        public string From { get; }

        public Notification GetNotification() => notificationPart;

        public class Notification : Java.Lang.Object
        {
            public Notification(string body)
            {
                Body = body;
            }

            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    /// <summary>The delivering side of the stand-in.</summary>
    public static class FirebaseMessaging
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        /// <summary>Creates the app's messaging service, found as Android finds it: by its [Service] and [IntentFilter] attributes.</summary>
        public static FirebaseMessagingService CreateService()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                    && t.GetCustomAttributes(typeof(Android.App.ServiceAttribute), false).Length > 0
                    && t.GetCustomAttributes(typeof(Android.App.IntentFilterAttribute), false).Cast<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        /// <summary>Delivers a message to the app, as a push from the server does.</summary>
        public static void Deliver(RemoteMessage message)
        {
            // Always calls OnMessageReceived; Firebase does so for a message with a notification
            // part only while the app is in the foreground, and otherwise shows that part in the
            // system tray itself.
            CreateService()?.OnMessageReceived(message);
        }
    }
}
