/*
 * Receives Firebase push messages on Android, turns them into local notifications, and registers
 * refreshed push tokens with an Azure Notification Hub. Each incoming message is read either from
 * its notification part or from its data pairs through FillBuilder. A non-empty "message" value
 * produces a plain information notification through SendMessage; otherwise SendNotification builds
 * a localized text from the machine name, type and timestamp. Labels come from textData, which the
 * constructor loads for the current thread's two-letter culture. OnNewToken stores the token in
 * App.PushTokenTemp and registers it, while GetToken and GetInstanceId fill App.PushToken
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Media;
using Android.Util;
using AndroidX.Core.App;
using DortaTec.GlobalResources;
using DortaTec.Services;
using EvdaVex;
using Firebase;
using Firebase.Iid;
using Firebase.Messaging;
using WindowsAzure.Messaging;
namespace DortaTec.Droid
{
    /// ************************************************************
    /// <summary>
    /// The <see cref="ECFirebaseMessagingService"/> class.
    /// </summary>
    /// *************************************************************
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class ECFirebaseMessagingService : FirebaseMessagingService
    {
        #region Fields
        #region Constants
        const string TAG = "ECFirebaseMsgService";
        #endregion

        #region Static
        // Shared counter used as both the notification id and the PendingIntent request code in
        // SendNotification, so each machine notification gets its own slot. Being static, it
        // carries over between service instances in one process.
        public static int NOTIFICATION_ID = 0;
        // Every constructor call overwrites this value, and it is then used as the key for
        // ResourceContainer.GetResources.
        public static string ShortLanguageName = "EN";
        // The static initializer runs GetFirebaseOptions once, when the type is first used. That
        // method also assigns this field itself, so the configuration depends on the
        // "Server.CurrentServer" setting at that moment.
        static FirebaseOptions options = GetFirebaseOptions();
        #endregion

        NotificationHub hub;

        // Localized texts keyed by resource name; the constructor replaces this empty list. Every
        // lookup checks ContainsKey first and falls back to the key or to the raw value.
        SortedList<string, string> textData = new SortedList<string, string>();
        #endregion

        #region Constructors

        /// ************************************************************
        /// <summary>
        /// Initializes a new instance of the <see cref="ECFirebaseMessagingService"/> class.
        /// </summary>
        /// *************************************************************
        public ECFirebaseMessagingService()
        {
            // For example, the culture de-DE gives "de".
            ShortLanguageName = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            textData = ResourceContainer.GetResources(ShortLanguageName);
        }
        #endregion

        #region Methods
        public override void OnNewToken(string newToken)
        {
            base.OnNewToken(newToken);

            // A null or empty token is ignored, so nothing is stored or registered.
            if (!string.IsNullOrEmpty(newToken))
            {
                App.PushTokenTemp = newToken;
                Log.Debug(TAG, "Refreshed token received.");
                SendRegistrationToServer(App.PushTokenTemp);
            }
        }

        // The finally block runs even when the try block throws, so a notification is still
        // attempted from whatever fields were filled.
        public override void OnMessageReceived(RemoteMessage message)
        {
            string msg = string.Empty;
            string header = string.Empty;
            string name = string.Empty;
            string machinetype = string.Empty;
            string timestring = string.Empty;
            try
            {
                Log.Debug(TAG, "From: " + message.From);

                // A notification payload uses the sender as part of the header and the body as the
                // machine name; its data pairs are read only if the body turns out to be empty.
                if (message.GetNotification() != null)
                {
                    Log.Debug(TAG, "Notification Message Body: " + message.GetNotification().Body);
                    header = "ZENVAREL e-connect.24 - " + message.From;
                    name = message.GetNotification().Body;
                }
                else
                {
                    FillBuilder(message, ref msg, ref header, ref machinetype, ref name, ref timestring);
                }
            }
            finally
            {
                // This covers both an exception in the try block and an empty notification body.
                // For a data-only message without a "machinename" key, FillBuilder runs a second
                // time over the same pairs.
                if (string.IsNullOrEmpty(name))
                {
                    FillBuilder(message, ref msg, ref header, ref machinetype, ref name, ref timestring);
                }
                // A "message" data value takes priority: when it is present, the machine fields
                // are dropped and a generic information notification is shown instead.
                if (string.IsNullOrEmpty(msg))
                {
                    SendNotification(header, name, machinetype, timestring);
                }
                else
                {
                    SendMessage(msg);
                }
            }
        }

        // Selects one of three Firebase configurations by the stored "Server.CurrentServer" value.
        // Any other value, including the "" default for a missing setting, selects the last
        // branch. The method assigns the static options field as well as returning it.
        public static FirebaseOptions GetFirebaseOptions()
        {
            switch (EvdaVex.TorleLixBase.Settings.Instance.GetString("Server.CurrentServer", "")) {
            case "Server.Develop":
                options = new FirebaseOptions.Builder().SetApplicationId("YOUR_DEVELOP_APPLICATION_ID").SetApiKey("YOUR_DEVELOP_API_KEY").SetDatabaseUrl("https://YOUR_DEVELOP_PROJECT_ID.firebaseio.com").SetStorageBucket("YOUR_DEVELOP_PROJECT_ID.appspot.com").SetProjectId("YOUR_DEVELOP_PROJECT_ID").SetGcmSenderId("YOUR_DEVELOP_SENDER_ID").Build();
                break;
            case "Server.Testsystem":
                options = new FirebaseOptions.Builder().SetApplicationId("YOUR_TEST_APPLICATION_ID").SetApiKey("YOUR_TEST_API_KEY").SetDatabaseUrl("https://YOUR_TEST_PROJECT_ID.firebaseio.com").SetStorageBucket("YOUR_TEST_PROJECT_ID.appspot.com").SetProjectId("YOUR_TEST_PROJECT_ID").SetGcmSenderId("YOUR_TEST_SENDER_ID").Build();
                break;
            default:
                options = new FirebaseOptions.Builder().SetApplicationId("YOUR_PRODUCTION_APPLICATION_ID").SetApiKey("YOUR_PRODUCTION_API_KEY").SetDatabaseUrl("https://YOUR_PRODUCTION_PROJECT_ID.firebaseio.com").SetStorageBucket("YOUR_PRODUCTION_PROJECT_ID.appspot.com").SetProjectId("YOUR_PRODUCTION_PROJECT_ID").SetGcmSenderId("YOUR_PRODUCTION_SENDER_ID").Build();
                break;
            }
            return options;
        }

        public static string GetToken()
        {
            string token = string.Empty;
            try
            {
                // The lookup is not awaited, so this method always returns an empty string. The
                // token arrives later in App.PushToken; a failed lookup is shown when it ends.
                GetInstanceId().ContinueWith(t => InfoBox.DefaultBox.ShowMessage(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception exp)
            {
                InfoBox.DefaultBox.ShowMessage(exp);
            }
            return token;
        }

        static async Task GetInstanceId()
        {
            // AsAsync turns the Android task into an awaitable .NET task of the given result type.
            IInstanceIdResult instanceIdResult = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
            string newToken = instanceIdResult.Token;
            App.PushToken = newToken;
        }

        // Keys are compared after lower-casing, so "Message" and "message" both match, and unknown
        // keys are ignored. A ref argument is overwritten only when its key is present, so values
        // from an earlier pass survive.
        void FillBuilder(RemoteMessage message, ref string msg, ref string header, ref string machinetype, ref string name, ref string timestamp)
        {
            try
            {
                foreach (KeyValuePair<string, string> item in message.Data)
                {
                    string type = item.Key.ToLower();
                    switch (type)
                    {
                        case "message":
                            msg = item.Value;
                            break;
                        case "loc-key":
                            // For example, the value "Alarm" looks up "Messaging.Alarm" and falls
                            // back to "Alarm" itself when that key is missing.
                            header = textData.ContainsKey("Messaging." + item.Value) ? textData["Messaging." + item.Value] : item.Value;
                            break;
                        case "machinename":
                            name = item.Value;
                            break;
                        case "machinetype":
                            machinetype = item.Value;
                            break;
                        case "timestamp":
                            timestamp = item.Value;
                            break;
                    }
                }
            }
            catch (Exception exp)
            {
                // The exception is shown and swallowed; any fields set before it stay filled.
                InfoBox.DefaultBox.ShowMessage(exp);
            }
        }

        // Shows the text under the fixed title "INFORMATION" on the low channel. Tapping the
        // notification opens MainActivity with the text in the "message" extra.
        void SendMessage(string message)
        {
            NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra("message", message);

            // ClearTop brings an existing MainActivity to the front and closes any activities
            // above it.
            intent.AddFlags(ActivityFlags.ClearTop);
            // Request code 0 and notification id 0 are used on every call, so each new information
            // notification replaces the previous one, and UpdateCurrent overwrites the earlier
            // intent's extras.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);
            NotificationCompat.BigTextStyle bigTextStyle = new NotificationCompat.BigTextStyle();
            NotificationCompat.BigTextStyle bigText = bigTextStyle.BigText(message);
            NotificationCompat.Builder builder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID_LOW);
            using (Notification notification = builder.SetContentTitle("INFORMATION").SetSmallIcon(Resource.Drawable.ZenvarelConnectAndroidIcon).SetContentText(message).SetAutoCancel(true).SetWhen(0).SetStyle(bigText).SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification)).SetContentIntent(pendingIntent).Build())
            {
                notificationManager.Notify(0, notification);
            }
            bigText.Dispose();
            bigTextStyle.Dispose();
            intent.Dispose();
            builder.Dispose();
        }

        // The body has three "label: value" lines. The intent extras carry the raw fields so
        // MainActivity can read them when the notification is tapped.
        void SendNotification(string title, string name, string machinetype, string timestring)
        {
            string message = string.Empty;
            NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
            StringBuilder sb = new StringBuilder();
            // For example, with no "MachineName" entry in textData and the name "Press 4", this
            // line reads "MachineName: Press 4".
            sb.AppendLine($"{(textData.ContainsKey("MachineName") ? textData["MachineName"] : "MachineName")}{": "}{name}");
            sb.AppendLine($"{(textData.ContainsKey("MachineType") ? textData["MachineType"] : "MachineType")}{": "}{machinetype}");
            sb.AppendLine($"{(textData.ContainsKey("TimeStamp") ? textData["TimeStamp"] : "TimeStamp")}{": "}{timestring}");
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra("loc-key", title);

            intent.PutExtra("machinename", name);
            intent.PutExtra("machinetype", machinetype);
            intent.PutExtra("timestamp", timestring);
            intent.AddFlags(ActivityFlags.ClearTop);

            // The counter is incremented before use, so the first id is 1. Once it passes
            // 2147483637, within ten of int.MaxValue, it restarts at 0, so the increment cannot
            // overflow.
            NOTIFICATION_ID++;
            if (NOTIFICATION_ID > 2147483637)
                NOTIFICATION_ID = 0;
            // A distinct request code keeps each notification's extras separate. A shared code
            // with UpdateCurrent would rewrite the extras of earlier, still-visible notifications.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, NOTIFICATION_ID, intent, PendingIntentFlags.UpdateCurrent);
            NotificationCompat.BigTextStyle bigTextStyle = new NotificationCompat.BigTextStyle();
            NotificationCompat.BigTextStyle bigText = bigTextStyle.BigText(sb.ToString());
            NotificationCompat.Builder builder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID_LOW);
            using (Notification notification = builder.SetContentTitle(title).SetSmallIcon(Resource.Drawable.ZenvarelConnectAndroidIcon).SetContentText(sb.ToString()).SetAutoCancel(true).SetWhen(0).SetStyle(bigText).SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification)).SetContentIntent(pendingIntent).Build())
            {
                notificationManager.Notify(NOTIFICATION_ID, notification);
            }
            bigText.Dispose();
            builder.Dispose();
            bigTextStyle.Dispose();
        }

        // Registers the token with the hub under two tags, App.Identifier and "DortaTec". Errors
        // are shown in InfoBox, not thrown to the caller.
        void SendRegistrationToServer(string token)
        {
            string notificationHandle = string.Empty;
            try
            {
                // Register with Notification Hubs
                hub = new NotificationHub(EvdaVex.GlobalValues.Constants.NotificationHubName, EvdaVex.GlobalValues.Constants.ListenConnectionString, this);

                var tags = new List<string>() { App.Identifier, "DortaTec" };

                // All existing registrations for this token are removed first, so repeated token
                // refreshes do not accumulate duplicate registrations.
                hub.UnregisterAll(token);
                var hubRegistration = hub.Register(token, tags.ToArray());
                notificationHandle = hubRegistration.PNSHandle;
                Log.Debug(TAG, "Successful registration of ID " + hubRegistration.RegistrationId);
            }
            catch (Exception exp)
            {
                // notificationHandle is set only after Register succeeds, so this cleanup runs
                // only when the failure happened after a successful registration.
                if (!string.IsNullOrEmpty(notificationHandle)) hub.UnregisterAll(notificationHandle);
                InfoBox.DefaultBox.ShowMessage(exp);
            }
        }
        #endregion
    }
}
