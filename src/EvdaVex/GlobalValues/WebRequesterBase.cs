/*
 * Wraps a server's JSON web service for a mobile client, with a subclass supplying the raw
 * transport through InternalStartWebserviceRequest. Each public operation builds a parameter
 * dictionary, usually led by the stored session, and sends it through StartWebserviceRequest and
 * WebServiceRequest. Those two escape values, check connectivity and the server version, build and
 * log the URL, and turn every failure into NoInternetException. Replies are deserialized with
 * JsonErrorHandling and stored in shared root singletons and in the settings store. A non-Ok
 * status usually triggers one Relogin (Logout then StoredLogin) and a single retry with relogin
 * false. A background timer renews the login, and the version check is cached for an hour.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using System.Threading.Tasks;
using DortaTec;
using DortaTec.Connection;
using DortaTec.GlobalResources;
using DortaTec.Services;
using EvdaVex.TorleLixBase;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues.DataModel;
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using System.Collections.Generic;
using System.Timers;
using System.Globalization;

namespace EvdaVex.GlobalValues {
    /// <summary>
    /// Each instance owns a running timer from construction on, so instances should be disposed to
    /// stop it.
    /// </summary>
    public abstract class WebRequesterBase : IDisposable {

        /// <summary>
        /// Compared verbatim with X509Certificate.GetPublicKeyString() in OnValidateCertificate, so
        /// a value must be in exactly that hex form to match.
        /// </summary>
        protected static readonly string PUBLIC_KEY1 =
            "3082010A0282010100D59282180003691CFE4CBF24E7D2592FBCC081BCE36EE7B6709AAF9B091526695706D9E65BDB9773B348BE8DF02B116CB032CBD85D3B454F73AB3B50CEC74EEFD81CF9A2CF51435E447CFC79782C714D235EBAE79BCF0C0FC797DA1431D530B0F0184BEDE93E274CABF45E16917B210729DB254562E0F7E26DCCF2969DCC3A5CE34B571B1476FC33652CFC82C6E6A11C1EC405EA6F1804FF019F87E143C47ABE8275E6405B242194E308DAA7CAE3683487289D08EA9D3D386B6B8427C359641E12044624E7F432CD3C0FAC465F3299F5D28E204076BB3A5C488EDBCF6A56ED3514A16E50AF36218CC9810C0BCD86C5C1E8D4C9F6ECE7DB7EB5F37BDE330259AF0203010001";

        protected static readonly string PUBLIC_KEY2 =
            "3082020A0282020100C5050C7BD311F040CC28F92C5FC1B826173B4F433636E29C7AF82346EA4933A114DFECB879C8FAC96833FECF13216021922B2B9D65CF4BA6AA08F3696FF83EF5A117845B4DBF1262A5328CEF35A76FFFF7BD78A6ABF6F15C573B7CEF2D7BC26DA4FC53A5356F01E6AAC7F920451660A9B1A0F844F7F85201B7ADE661D7719355A69B3D345A03FB4CD01506EE3D3F03F5FE0958409B7469BADECBDF11FD0EE28BD84656DB753FBA8BD62E37DE554B4E18D5C1AA7ABCFDF3B8BEE675A750E515E8D4E809C859034EF7F01CB56D8B167CBFEA46E64EEB1A0CA97BCA16084F10F0D454472225E188445762AB80F0EC7BD12960451D02E9A2CCE48B318003A0978DBDA6864DEBA061D29DABBF4F3BBBF2AB896DB00F3FF78801216C8B0E66E0851E759E40623672EE1F372CF6254D0E86439467749144E13DB53C98932C4389FB75312B4D90C7F186ECCB0D1CAF8C47AD3B5659E76CF130716724A37CDD883A4A0742B11E7F5D794A1316C2FD0BC6B3D4446F07839D4D3424F7936D17EFA79D5FBA0480DEBBD8EE5FD2EBE925F097F95998143049E32A787FA8D13A52C9B85899B05FDAFB4DE7F89227B8BD3DE95F2019B1BC671D90937711AC3BF2D50C244C40E087CD5866837BBBA6707D0DEFA83CE3A2E231F20FDB03ED13F645AB7A9B9FD9C575A2B5C34F506614D5A90067283D0F17C662CD1825319987775AD9B015101290E70203010001";

        protected static readonly string PUBLIC_KEY3 = "";

        /// <summary>
        /// Set once by Dispose(bool) so the timer is only torn down on the first call.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Static, so shared by all instances: holds "session|server|machine" of the last alarm
        /// read that returned Ok, used with ALARM_KEY_DATE to drop repeat reads within 5 seconds.
        /// </summary>
        protected static string ALARM_KEY = string.Empty;

        protected static DateTime ALARM_KEY_DATE = DateTime.MinValue;

        /// <summary>
        /// Time of the last facilities read that returned Ok; MinValue (set again by Login) makes
        /// the next ReadFacilities skip the buffer wait.
        /// </summary>
        private DateTime readFacilityTimeStamp = DateTime.MinValue;

        /// <summary>
        /// Time of the last login that returned Ok; BackgroundTimerElapsed renews the login once
        /// this is more than 5 minutes old.
        /// </summary>
        private DateTime sessionTimeStamp = DateTime.MinValue;

        private readonly Timer backgroundTimer = new Timer();

        /// <summary>
        /// Collects deserialization error messages from JsonErrorHandling; cleared when facilities
        /// load Ok and before a machine or device relogin retry.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        /// <summary>
        /// Last version check result; only a true value is reused, for one hour after
        /// versionTimeStamp.
        /// </summary>
        private bool versionOK;

        private DateTime versionTimeStamp = DateTime.MinValue;

        /// <summary>
        /// Timer.Interval is in milliseconds, so 360000 fires the login renewal check every 6
        /// minutes, starting right away on construction.
        /// </summary>
        public WebRequesterBase() {
            backgroundTimer.Elapsed += BackgroundTimerElapsed;
            backgroundTimer.Interval = 360000;
            backgroundTimer.Start();
        }

        /// <summary>
        /// Read from settings on every access, blocking on the async lookup with .Result; when
        /// true, OnValidateCertificate accepts any certificate.
        /// </summary>
        public static bool IgnoreCertificateErrors => Convert.ToBoolean(TorleLixBase.Settings.Instance.GetValueOrDefault("Filter.SSLNotActive", false).Result, CultureInfo.InvariantCulture);

        /// <summary>
        /// Gets the request key and already escaped parameters and returns the raw reply text; an
        /// empty reply or one containing "IGNORE" is treated by WebServiceRequest as no answer.
        /// </summary>
        protected abstract Task<string> InternalStartWebserviceRequest(string uri,
            Dictionary<string, string> parameter);

        public SelectedServer ActivatedServer { get; private set; }


        public Uri RequestUrl { get; private set; }

        /// <summary>
        /// The host lookup is indirect: "Server.CurrentServer" holds the name of another settings
        /// key, and that key's value is the host placed between the scheme and the fixed JSON path.
        /// </summary>
        public string ServerLink => "https://" +
                                    TorleLixBase.Settings.Instance.GetString(
                                        TorleLixBase.Settings.Instance.GetString("Server.CurrentServer",
                                            ""),
                                        "") + "/engelmobile/json/";

        /// <summary>
        /// Compared case-insensitively with ServerVersion in the "version" reply; any other value
        /// makes StartRequest return false.
        /// </summary>
        public static string WebServerVersion => "1";


        /// <summary>
        /// Accepts a certificate when the settings override is on, or when there are no policy
        /// errors, or when the only error is a chain error and the public key matches one of the
        /// pinned strings. Because SslPolicyErrors is a flags enum, a chain error combined with a
        /// name mismatch has a value not listed below and falls to default, so it is rejected.
        /// </summary>
        public static bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors) {
            if (IgnoreCertificateErrors)
                return true;
            switch (sslPolicyErrors) {
                case SslPolicyErrors.None:
                    return true;
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    // A null certificate gives a null key here instead of throwing.
                    var pubKey = certificate?.GetPublicKeyString();
                    return PUBLIC_KEY1 == pubKey || PUBLIC_KEY2 == pubKey || PUBLIC_KEY3 == pubKey;
                case SslPolicyErrors.RemoteCertificateNameMismatch:
                case SslPolicyErrors.RemoteCertificateNotAvailable:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the key in the same string form that OnValidateCertificate compares, so its
        /// output can be set as a pinned key.
        /// </summary>
        public static string GenerateSSLPublicKey(X509Certificate certificate) {
            return certificate?.GetPublicKeyString();
        }

        /// <summary>
        /// True only when the OS reports internet access and the version check passes; the
        /// &amp;&amp; skips the server call when offline. CheckServerVersion may rethrow
        /// NoInternetException, which is shown here and turned into false.
        /// </summary>
        public async Task<bool> InternetAvailable() {
            var networkAccess = Connectivity.NetworkAccess;
            try {
                return networkAccess == NetworkAccess.Internet && await CheckServerVersion();
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }

            return false;
        }

        /// <summary>
        /// Persists immediately with Save, so the flag survives even if nothing else saves
        /// afterwards.
        /// </summary>
        public static void SetServerStateGlobal(bool state) {
            TorleLixBase.Settings.Instance.SetValue("Server.IsAvailable", state);
            TorleLixBase.Settings.Instance.Save();
        }

        /// <summary>
        /// Sends the comment, and on any exception shows it and sends exactly once more. An empty
        /// or rejected reply already surfaces as NoInternetException from StartWebserviceRequest,
        /// so it also causes the retry. The reply is parsed only so parse errors reach
        /// JsonErrorHandling; nothing is returned.
        /// </summary>
        public async Task AddComment(string requestId, string comment) {
            var dict = new Dictionary<string, string> {
                {"session", TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()},
                {"requestid", requestId},
                {"comment", comment}
            };

            try {
                var resultString = await StartWebserviceRequest("addcomment?", dict);
                JsonConvert.DeserializeObject<DeviceDetailsRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling });
            } catch (Exception e1) {
                InfoBox.DefaultBox.ShowMessage(e1);
                try {
                    var resultString = await StartWebserviceRequest("addcomment?", dict);
                    JsonConvert.DeserializeObject<DeviceDetailsRoot>(resultString,
                        new JsonSerializerSettings { Error = JsonErrorHandling });
                } catch (Exception e2) {
                    InfoBox.DefaultBox.ShowMessage(e2);
                }
            }
        }

        /// <summary>
        /// True only when the reply parses with status Ok; a reply that parses to null throws on
        /// .Status and is caught by the general handler, giving false.
        /// </summary>
        public async Task<bool> AddNewRequest(Dictionary<string, string> dictionary) {
            try {
                var resultString = await StartWebserviceRequest("newrequest?", dictionary);
                return JsonConvert.DeserializeObject<DeviceDetailsRoot>(
                    resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling }).Status == StatusCode.Ok;
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage(
                    "No Internet!", "ADDNEWREQUEST");

                return false;
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Makes up to three "version" calls 500 ms apart and stops early on an Ok reply.
        /// ContinueWith inspects the finished task instead of awaiting its result, so a faulted
        /// request never throws here. noInternet reflects only the most recent attempt, while
        /// parsedJson keeps the last successful parse. Example: three attempts all faulting with
        /// NoInternetException leave parsedJson null and noInternet true, so the method throws.
        /// </summary>
        private async Task<bool> StartRequest(Dictionary<string, string> dic) {
            WebServerVersion parsedJson = null;
            var noInternet = false;
            var attempt = 0;
            do {
                await StartWebserviceRequest("version", dic).ContinueWith(t => {
                    noInternet = t.Exception?.InnerException is NoInternetException;
                    if (t.Status == TaskStatus.RanToCompletion) {
                        parsedJson =
                            JsonConvert.DeserializeObject<WebServerVersion>(t.Result,
                                new JsonSerializerSettings { Error = JsonErrorHandling });
                    }

                    t.Dispose();
                }, TaskScheduler.Default);

                if (parsedJson != null && parsedJson.Status == StatusCode.Ok)
                    break;
                // Also runs after the third failed attempt, so three failures cost about 1.5 s of
                // delay in total.
                await Task.Delay(500);
                attempt++;
            }
            while (attempt < 3);

            if (parsedJson == null && noInternet)
                throw new NoInternetException();

            if (parsedJson == null)
                return false;

            // versionOK becomes true only when both the version string matches and the status is
            // Ok; a mismatch returns false and leaves versionOK as CheckServerVersion reset it.
            if (WebServerVersion.Equals(parsedJson.ServerVersion, StringComparison.OrdinalIgnoreCase)) {
                versionOK = parsedJson.Status == StatusCode.Ok;
                return versionOK;
            }

            return false;
        }


        /// <summary>
        /// A true result is reused for an hour after the check started; a false result is never
        /// cached, so every call after a failure queries the server again. The "version" key
        /// bypasses the connectivity check in WebServiceRequest, which keeps InternetAvailable
        /// -&gt; CheckServerVersion -&gt; WebServiceRequest from recursing. On NoInternetException
        /// the busy state is shown and the exception rethrown when a main page exists; otherwise
        /// false is returned.
        /// </summary>
        public async Task<bool> CheckServerVersion() {
            try {
                if (versionOK && versionTimeStamp.AddHours(1) > DateTime.Now)
                    return versionOK;

                // The timestamp is set before the request, so the hour is counted from the start
                // of this check.
                versionTimeStamp = DateTime.Now;
                versionOK = false;

                var dic = new Dictionary<string, string>();
                return await StartRequest(dic);
            } catch (NoInternetException n) {
                InfoBox.DefaultBox.ShowMessage(n);
                if (App.MainBasePage != null) {
                    App.MainBasePage.BaseModel.SetBusyState(this, true,
                        ResourceContainer.AppResources["Global.NoInternet"].ToString(), 5);

                    throw new NoInternetException();
                }

                return false;
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Refuses to send without a stored session. The ?. turns a null parse into false instead
        /// of an exception. A null note throws on ToString and ends up in the general handler, also
        /// returning false.
        /// </summary>
        public async Task<bool> FinishRequest(string requestId, string note) {
            try {
                var dict = new Dictionary<string, string> {
                    {
                        "session",
                        TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()
                    },
                    {"requestid", requestId},
                    {
                        "notes",
                        note.ToString(System.Threading.Thread.CurrentThread.CurrentCulture)
                    }
                };
                if (string.IsNullOrEmpty(dict["session"])) {
                    InfoBox.DefaultBox.ShowMessage("Session data empty!!!", "MESSAGE");
                    return false;
                }

                var resultString = await StartWebserviceRequest("finishrequest?", dict);
                return JsonConvert.DeserializeObject<FinishRequestRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling })?.Status == StatusCode.Ok;
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "FINISHREQUEST");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }

            return false;
        }

        public async Task Installation(bool relogin = true) {
            try {
                // Overwritten by the switch in every case: Android maps to "gcm", iOS to "apns",
                // any other platform to "wns".
                var platform = "apns";
                switch (Device.RuntimePlatform) {
                    case Device.Android:
                        platform = "gcm";
                        break;
                    case Device.iOS:
                        platform = "apns";
                        break;
                    default:
                        platform = "wns";
                        break;
                }

                // Falls back to App.PushTokenTemp when no token is stored yet, and persists it so
                // later calls read the same value.
                var newRegId = TorleLixBase.Settings.Instance.GetString("Push.Token", "");
                if (string.IsNullOrEmpty(newRegId)) {
                    newRegId = App.PushTokenTemp;
                    TorleLixBase.Settings.Instance.SetValue("Push.Token", newRegId);
                }

                TorleLixBase.Settings.Instance.Save();

                var oldRegId = TorleLixBase.Settings.Instance.GetString("Push.OldToken", "");
                var pushToken = TorleLixBase.Settings.Instance.GetString("Push.Token", "");

                // When the stored old token already equals the current one, the server already has
                // this registration, so the call is skipped and the registration is marked as
                // sent.
                if (!string.IsNullOrEmpty(oldRegId) && !string.IsNullOrEmpty(pushToken) && oldRegId.Equals(pushToken)) {
                    RegisterDeviceRoot.Instance.JsonState = 0;
                    RegisterDeviceRoot.Instance.Sent = true;
                    return;
                }

                var dict = new Dictionary<string, string> {
                    {"session", TorleLixBase.Settings.Instance.GetString("Session.Data", "")},
                    {"oldregid", oldRegId},
                    {"newregid", pushToken},
                    {"platform", platform}
                };

                // For installation keys StartWebserviceRequest returns the NoInternetException
                // message instead of throwing, so this text may not be a server reply; a reply
                // that parses to null is turned into NoInternetException below.
                var resultString = await StartWebserviceRequest("installation?", dict);
                if (resultString.Contains("(500) Server Error")) {
                    await Relogin();
                    RegisterDeviceRoot.Instance.JsonState = 0;
                    RegisterDeviceRoot.Instance.Sent = true;
                    return;
                }

                var state = JsonConvert.DeserializeObject<RegisterDeviceRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling });
                if (state == null)
                    throw new NoInternetException();
                RegisterDeviceRoot.Instance.JsonState = state.JsonState;

                // An Invalid status is answered by registering again with an empty old
                // registration id, so the server gets a fresh registration.
                if (state.Status == StatusCode.Invalid) {
                    dict["oldregid"] = "";
                    resultString = await StartWebserviceRequest("installation?", dict);
                    if (resultString.Contains("(500) Server Error")) {
                        await Relogin();
                        RegisterDeviceRoot.Instance.JsonState = 0;
                        RegisterDeviceRoot.Instance.Sent = true;
                        return;
                    }

                    RegisterDeviceRoot.Instance.JsonState = JsonConvert.DeserializeObject<RegisterDeviceRoot>(resultString,
                        new JsonSerializerSettings { Error = JsonErrorHandling }).JsonState;
                }

                // On NoSession, logs in again and runs the whole installation once more with
                // relogin false, which stops endless recursion; in that branch Push.OldToken is
                // written by the inner call only.
                if (RegisterDeviceRoot.Instance.Status == StatusCode.NoSession)
                    if (relogin && await Relogin()) {
                        await Installation(false).ConfigureAwait(false);
                        return;
                    }
                // Written without Save here; InternalSendRegistration saves in its finally block,
                // which runs for every caller going through SendRegistration.
                TorleLixBase.Settings.Instance.SetValue("Push.OldToken", pushToken);
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage(
                    "No Internet!", "INSTALLATION");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions; all of them are caught and
        /// shown here. bool.ToString ignores the culture and gives "True" or "False". Clearing
        /// Push.SendToken on Ok stops Login from sending the registration again.
        /// </summary>
        public async void UpdatePN() {
            try {
                var dict = new Dictionary<string, string> {
                    {"session", TorleLixBase.Settings.Instance.GetString("Session.Data", "")},
                    {"regid", TorleLixBase.Settings.Instance.GetString("Push.Token", "")},
                    {"breakdown", TorleLixBase.Settings.Instance.GetBoolean("Push.StandStill").ToString(System.Threading.Thread.CurrentThread.CurrentCulture)},
                    {"alarms", TorleLixBase.Settings.Instance.GetBoolean("Push.Alarm").ToString(System.Threading.Thread.CurrentThread.CurrentCulture)},
                    {"sr", TorleLixBase.Settings.Instance.GetBoolean("Push.ServiceRequest").ToString(System.Threading.Thread.CurrentThread.CurrentCulture)}
                };

                var resultString = await StartWebserviceRequest("updatepn?", dict);
                UpdatePnRoot.Instance.JsonState = JsonConvert.DeserializeObject<UpdatePnRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling }).JsonState;
                if (UpdatePnRoot.Instance.Status == StatusCode.Ok)
                    TorleLixBase.Settings.Instance.SetValue("Push.SendToken", false);
                TorleLixBase.Settings.Instance.Save();
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage(
                    "No Internet!", "UPDATEPN");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        /// <summary>
        /// The data dictionary must hold "user", "password" and "language" keys. A failed version
        /// check throws an ApplicationException with a resource text, which the general handler
        /// below catches and shows, so callers only see the outcome through the stored session.
        /// </summary>
        public async Task Login(Dictionary<string, string> data) {
            try {
                if (!await CheckServerVersion())
                    throw new ApplicationException(ResourceContainer.AppResources["ZENVARELBlack"].ToString());

                // Makes the next ReadFacilities skip its buffer wait, so data is reloaded for the
                // new session.
                readFacilityTimeStamp = DateTime.MinValue;

                LoginRoot parsedJson = null;

                // Up to three login calls 500 ms apart. Faulted requests are absorbed by
                // ContinueWith, and every non-null parse updates LoginRoot.Instance, which Relogin
                // reads to judge success.
                for (var i = 0; i < 3; i++) {
                    await StartWebserviceRequest("login?", data).ContinueWith(t => {
                        if (t.Status == TaskStatus.RanToCompletion)
                            parsedJson = JsonConvert.DeserializeObject<LoginRoot>(t.Result,
                                new JsonSerializerSettings { Error = JsonErrorHandling });
                        t.Dispose();
                    }, TaskScheduler.Default);
                    if (parsedJson != null)
                        LoginRoot.Instance.JsonState = parsedJson.JsonState;
                    if (parsedJson != null && parsedJson.Status == StatusCode.Ok)
                        break;
                    await Task.Delay(500);
                }

                // On success the session, credentials and language are saved so StoredLogin and
                // the timer can repeat the login later; a missing key in data throws after the
                // session is set, and Save is then skipped.
                if (parsedJson != null && parsedJson.Status == StatusCode.Ok) {
                    TorleLixBase.Settings.Instance.SetValue("Session.Data", parsedJson.Session);
                    TorleLixBase.Settings.Instance.SetValue("Session.IsStateChecked", true);
                    TorleLixBase.Settings.Instance.SetValue("Login.Username", data["user"]);
                    TorleLixBase.Settings.Instance.SetValue("Login.Password", data["password"]);
                    TorleLixBase.Settings.Instance.SetValue("Current.Language", data["language"]);
                    sessionTimeStamp = DateTime.Now;
                    if (TorleLixBase.Settings.Instance.GetBoolean("Push.SendToken"))
                        await SendRegistration().ConfigureAwait(false);
                } else {
                    // Any failed login clears the session, so later calls send an empty session
                    // value.
                    TorleLixBase.Settings.Instance.SetValue("Session.Data", string.Empty);
                    TorleLixBase.Settings.Instance.SetValue("Session.IsStateChecked", false);
                }

                TorleLixBase.Settings.Instance.Save();
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "LOGIN");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        public async Task Login(string user, string password, string language) {
            var dict = new Dictionary<string, string> {
                {"user", user},
                {"password", password},
                {"language", language}
            };

            await Login(dict).ConfigureAwait(false);
        }

        /// <summary>
        /// WebServiceRequest swaps a server error on logout for a fixed status reply, so it is
        /// parsed here like a normal answer. The stored session is cleared only when the status is
        /// Ok.
        /// </summary>
        public async Task Logout() {
            try {
                var dict = new Dictionary<string, string> {
                    {"session", TorleLixBase.Settings.Instance.GetString("Session.Data", "")}
                };

                var resultString = await StartWebserviceRequest("logout?", dict);
                var parsedJson = JsonConvert.DeserializeObject<LoginRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling });

                if (parsedJson != null && parsedJson.Status == StatusCode.Ok) {
                    TorleLixBase.Settings.Instance.SetValue("Session.Data", string.Empty);
                    TorleLixBase.Settings.Instance.SetValue("Session.IsStateChecked", false);
                    TorleLixBase.Settings.Instance.Save();
                }
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "LOGOUT");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        public async Task ReadFacilities(bool relogin = true) {
            try {

                // Skipped unless App.Reload is set or "Server.BufferTime" seconds (default 5) have
                // passed since the last Ok read. Example: with 5 s, a call 3 s after a successful
                // read returns at once, and one 6 s after it sends the request.
                if (!DortaTec.App.Reload && readFacilityTimeStamp.AddSeconds(TorleLixBase.Settings.Instance.GetInteger("Server.BufferTime", 5)) >
        DateTime.Now) {
                    InfoBox.DefaultBox.ShowMessage("BufferTime - No realoaded", "MESSAGE");
                    return;
                }

                var dict = new Dictionary<string, string> {
           {
               "session",
               TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()
           }
       };
                var resultString = await StartWebserviceRequest("facilities?", dict);

                // StartWebserviceRequest throws for empty replies, so this guard is only a second
                // check.
                if (!string.IsNullOrEmpty(resultString)) {
                    RootStatusBase<FacilitiesRoot>.ImportData(JsonConvert
                        .DeserializeObject<FacilitiesRoot>(resultString,
                            new JsonSerializerSettings { Error = JsonErrorHandling }));

                    // A non-Ok status triggers one relogin and one retry; on Ok, collected parse
                    // errors are cleared and the buffer timestamp restarted.
                    if (FacilitiesRoot.Instance.Status != StatusCode.Ok) {
                        if (relogin && await Relogin()) {
                            await ReadFacilities(false).ConfigureAwait(false);
                            return;
                        }
                    } else if (FacilitiesRoot.Instance.Status == StatusCode.Ok) {
                        errors.Clear();
                        readFacilityTimeStamp = DateTime.Now;
                    }
                }
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "READFACILITIES");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        public async Task ReadMachine() {
            var cts = new System.Threading.CancellationTokenSource();
            try {
                cts.CancelAfter(60);
                // Server and machine come from their own settings keys, read synchronously with
                // .Result.
                var server = TorleLixBase.Settings.Instance.GetValueOrDefault("Server", string.Empty).Result.ToString();
                var machine = TorleLixBase.Settings.Instance.GetValueOrDefault("Machine", string.Empty).Result.ToString();

                await ReadMachine(server, machine).ConfigureAwait(false);
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage(
                    "No Internet!", "READMACHINE");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            } finally {
                cts.Dispose();
            }
        }

        /// <summary>
        /// Treats a non-Ok status, a missing detail or an empty BaseID as failure and then retries
        /// once after a relogin. When the relogin itself fails, the failed result stays in
        /// MachineDetailsRoot.
        /// </summary>
        public async Task ReadMachine(string server, string machine, bool relogin = true) {
            try {
                var dict = new Dictionary<string, string> {
                    {
                        "session",
                        TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()
                    },
                    {"server", server},
                    {"machine", machine}
                };

                var resultString = await StartWebserviceRequest("machine?", dict);

                MachineDetailsRoot.Instance.MachineDetail =
                    JsonConvert.DeserializeObject<JSONModels.Device>(resultString,
                        new JsonSerializerSettings { Error = JsonErrorHandling });
                // A null parse gives JsonState 0, so Status is derived from that default instead
                // of stale data.
                MachineDetailsRoot.Instance.JsonState = MachineDetailsRoot.Instance.MachineDetail?.JsonState ?? 0;

                if (MachineDetailsRoot.Instance.Status != StatusCode.Ok ||
                    MachineDetailsRoot.Instance.MachineDetail == null ||
                    string.IsNullOrEmpty(MachineDetailsRoot.Instance.MachineDetail.BaseID))
                    if (relogin) {
                        errors.Clear();
                        if (await Relogin()) {
                            // Cleared before the retry so a failing retry does not leave the
                            // earlier reply's detail in place.
                            MachineDetailsRoot.Instance.MachineDetail = null;
                            await ReadMachine(server, machine, false).ConfigureAwait(false);
                            return;
                        }
                    }
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "READMACHINE");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        /// <summary>
        /// Returns the device's BaseType, or an empty string on failure, while also storing the
        /// full detail in DeviceDetailsRoot. On non-Ok the detail is nulled before the single
        /// relogin retry.
        /// </summary>
        public async Task<string> ReadDevice(string server, string device, bool relogin = true) {
            try {
                var dict = new Dictionary<string, string> {
                    {
                        "session",
                        TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()
                    },
                    {"server", server},
                    {"device", device}
                };

                var resultString = await StartWebserviceRequest("device?", dict);
                DeviceDetailsRoot.Instance.DeviceDetail =
                    JsonConvert.DeserializeObject<JSONModels.Device>(resultString,
                        new JsonSerializerSettings { Error = JsonErrorHandling });
                DeviceDetailsRoot.Instance.JsonState = DeviceDetailsRoot.Instance.DeviceDetail?.JsonState ?? 0;

                if (DeviceDetailsRoot.Instance.Status != StatusCode.Ok) {
                    DeviceDetailsRoot.Instance.DeviceDetail = null;
                    if (relogin) {
                        errors.Clear();
                        if (await Relogin())
                            return await ReadDevice(server, device, false).ConfigureAwait(false);
                    }
                }

                return DeviceDetailsRoot.Instance.DeviceDetail?.BaseType ?? string.Empty;
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "READDEVICE");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Does nothing while App.ReadingLocked is set. A read for the same session, server and
        /// machine within 5 s of the last Ok read is also dropped. Example: an Ok read at t and the
        /// same triple requested at t+3 s returns at once, while t+6 s or another machine sends a
        /// request.
        /// </summary>
        public async Task ReadAlarms(string server, string device, bool relogin = true) {
            if (App.ReadingLocked)
                return;

            try {
                var dic = new Dictionary<string, string> {
                    {
                        "session",
                        TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()
                    },
                    {"server", server},
                    {"machine", device}
                };


                if (ALARM_KEY_DATE.AddSeconds(5) > DateTime.Now && ALARM_KEY == dic["session"] + "|" + dic["server"] + "|" + dic["machine"])
                    return;

                var resultString = await StartWebserviceRequest("alarms?", dic);


                var alarmsRoot = JsonConvert.DeserializeObject<AlarmsRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling });

                // Cleared before parsing, so a failed or empty reply leaves no alarms from an
                // earlier read.
                AlarmsRoot.Instance.Alarms.Clear();
                AlarmsRoot.Instance.JsonState = alarmsRoot?.JsonState ?? 0;

                if (alarmsRoot != null && alarmsRoot.Alarms != null && alarmsRoot.Alarms.Count > 0 && resultString.Length > 38) {
                    // Re-parses the raw array text by dropping the first 10 and the last 14
                    // characters. Example: a 100-character reply gives Substring(10, 76), which
                    // covers indices 10 to 85. The length guard above keeps this length positive.
                    var jResults = JArray.Parse(resultString.Substring(10, resultString.Length - 24));
                    var alarms = new List<Alarm>();

                    foreach (var jToken in jResults) {
                        // Tokens that do not convert to Alarm are skipped instead of failing the
                        // whole list.
                        var toConvert = jToken.ToObject(typeof(Alarm)) as Alarm;
                        if (toConvert != null)
                            alarms.Add(toConvert);
                    }

                    AlarmsRoot.Instance.Alarms = alarms;
                }

                if (AlarmsRoot.Instance.Status != StatusCode.Ok) {
                    if (relogin && await Relogin()) {
                        await ReadAlarms(server, device, false).ConfigureAwait(false);
                        return;
                    }
                } else {
                    // The dedupe key and time are recorded only after an Ok read, so failures are
                    // never suppressed.
                    ALARM_KEY_DATE = DateTime.Now;
                    ALARM_KEY = dic["session"] + "|" + dic["server"] + "|" + dic["machine"];
                }
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "READALARMS");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        public async Task ReadRequests(string server, string device) {
            try {
                var dict = new Dictionary<string, string> {
                    {
                        "session",
                        TorleLixBase.Settings.Instance.GetValueOrDefault("Session.Data", string.Empty).Result.ToString()
                    },
                    {"server", server},
                    {"machine", device}
                };

                var resultString = await StartWebserviceRequest("requests?", dict);

                var requestRoot = JsonConvert.DeserializeObject<RequestsRoot>(resultString,
                    new JsonSerializerSettings { Error = JsonErrorHandling });
                RequestsRoot.Instance.JsonState = requestRoot?.JsonState ?? 0;

                if (requestRoot != null && requestRoot.Requests != null && requestRoot.Requests.Count == 0)
                    if (resultString.Length > 38) {
                        // Drops the first 12 and the last 14 characters of the reply, so a
                        // 100-character reply gives Substring(12, 74).
                        var jResults = JArray.Parse(resultString.Substring(12, resultString.Length - 26));
                        var requests = new List<Request>();

                        foreach (var jToken in jResults) {
                            var toConvert = jToken.ToObject(typeof(Request)) as Request;
                            if (toConvert != null)
                                requests.Add(toConvert);
                        }

                        RequestsRoot.Instance.Requests = requests;
                    } else {
                        RequestsRoot.Instance.Requests = new List<Request>();
                    }

                // "Session.DataOk" mirrors whether the requests reply had status Ok.
                if (RequestsRoot.Instance.Status != StatusCode.Ok)
                    TorleLixBase.Settings.Instance.SetValue("Session.DataOk", false);
                else
                    TorleLixBase.Settings.Instance.SetValue("Session.DataOk", true);
            } catch (NoInternetException) {
                InfoBox.DefaultBox.ShowMessage("No Internet!", "READREQUESTS");
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        /// <summary>
        /// Joins the pairs as key=value with "&amp;" in dictionary order and adds no escaping.
        /// Example: {user:a, language:en} gives "user=a&amp;language=en", and an empty dictionary
        /// gives "". The request keys carry their own "?", so the result is appended directly after
        /// them.
        /// </summary>
        public string CreateServerUri(Dictionary<string, string> parameter) {
            var ret = string.Empty;
            var first = true;

            foreach (var p in parameter)
                if (first) {
                    ret += p.Key + "=" + p.Value;
                    first = false;
                } else {
                    ret += "&" + p.Key + "=" + p.Value;
                }

            return ret;
        }

        /// <summary>
        /// Replays the credentials and language stored by the last successful Login; used by
        /// Relogin and the background timer.
        /// </summary>
        public async Task StoredLogin() {
            var dict = new Dictionary<string, string> {
                {"user", TorleLixBase.Settings.Instance.GetString("Login.Username", "")},
                {"password", TorleLixBase.Settings.Instance.GetString("Login.Password", "")},
                {"language", TorleLixBase.Settings.Instance.GetString("Current.Language", "")}
            };

            await Login(dict).ConfigureAwait(false);
        }

        public async Task SendRegistration() {
            await InternalSendRegistration().ConfigureAwait(false);
            TorleLixBase.Settings.Instance.Save();
        }

        /// <summary>
        /// Defines the contract callers rely on: an empty or "IGNORE" reply becomes
        /// NoInternetException. Installation keys are the exception and get the exception message
        /// back as the result instead.
        /// </summary>
        public async Task<string> StartWebserviceRequest(string requestkey,
            Dictionary<string, string> inParams)
        {
            try
            {
                var resultString = await WebServiceRequest(requestkey, inParams);

                if (string.IsNullOrEmpty(resultString) || resultString.Equals("IGNORE"))
                    throw new NoInternetException();

                return resultString;
            }
            catch (NoInternetException e)
            {
                if (requestkey.StartsWith("installation"))
                { return e.Message; }

                throw new NoInternetException();
            }
        }

        /// <summary>
        /// Escapes "+", "&amp;", "/" and "=" in every value except "attach_data", which is passed
        /// as is. Example: "a+b=c" becomes "a%2Bb%3Dc". Every failure, whether an empty reply, an
        /// HTTP error text or an exception, is folded into the string "IGNORE".
        /// </summary>
        private async Task<string> WebServiceRequest(
            string requestkey,
            Dictionary<string, string> inParams) {
            try {
                var parameter = new Dictionary<string, string>();

                foreach (var item in inParams)
                    if (item.Key.Equals("attach_data")) {
                        parameter.Add(item.Key, item.Value);
                    } else {
                        var value = item.Value;
                        value = value.Replace("+", "%2B");
                        value = value.Replace("&", "%26");
                        value = value.Replace("/", "%2F");
                        value = value.Replace("=", "%3D");
                        parameter.Add(item.Key, value);
                    }

                // The "version" key skips this check because InternetAvailable itself sends a
                // "version" request through here. When offline without a main page, no exception
                // is thrown and the request is still sent.
                if (!requestkey.StartsWith("version"))
                    if (!await InternetAvailable()) {
                        InfoBox.DefaultBox.ShowMessage(" D E B U G No Internet available", "MESSAGE");
                        if (App.MainBasePage != null) {
                            App.MainBasePage.BaseModel.SetBusyState(this, true,
                                ResourceContainer.AppResources["Global.NoInternet"].ToString(), 5);

                            throw new NoInternetException();
                        }
                    }

                var systemUrl = "https://" +
                                TorleLixBase.Settings.Instance.GetString(TorleLixBase.Settings.Instance.GetString("Server.CurrentServer", ""), "") + "/engelmobile/json/";
                systemUrl += requestkey;

                systemUrl += CreateServerUri(parameter);

                var logUrl = systemUrl;
                // Only the URL used for logging masks the password, as "password=***"; the real
                // URL keeps the value.
                if (parameter.ContainsKey("password"))
                    logUrl = logUrl.Replace("password=" + parameter["password"], "password=***");

                InfoBox.DefaultBox.ShowMessage(" D E B U G Send Message", "MESSAGE");
                InfoBox.DefaultBox.ShowMessage(
                    DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ": " + logUrl,
                    "MESSAGE");
                InfoBox.DefaultBox.ShowMessage(" D E B U G Send Message", "MESSAGE");

                LogStore.Instance.AddLog(logUrl);

                var resultString = await InternalStartWebserviceRequest(requestkey, parameter);

                if (string.IsNullOrEmpty(resultString)) {
                    InfoBox.DefaultBox.ShowMessage(" E R R O R Receive Message Empty", "MESSAGE");
                    InfoBox.DefaultBox.ShowMessage(
                        DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ": Result Empty",
                        "MESSAGE");
                    InfoBox.DefaultBox.ShowMessage(" E R R O R Receive Message Empty", "MESSAGE");

                    return "IGNORE";
                }

                if (resultString.Contains("IGNORE"))
                    return "IGNORE";

                // A server error on logout is answered with a fixed status reply so Logout can
                // still parse it.
                if (resultString.Contains("(500) Server Error") && requestkey.Equals("logout?"))
                    return "{\"status\":0}";

                // Server errors, bad requests and secure channel failures reach the caller as
                // "IGNORE", just like a missing connection.
                if (resultString.Contains("(500) Server Error") || resultString.Contains("(400) Bad Request") ||
                    resultString.Contains("Error: SecureChannelFailure")) {
                    InfoBox.DefaultBox.ShowMessage(" E R R O R Receive Message Server", "MESSAGE");
                    InfoBox.DefaultBox.ShowMessage(
                        DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ": " + resultString,
                        "MESSAGE");
                    InfoBox.DefaultBox.ShowMessage(" E R R O R Receive Message Server", "MESSAGE");
                    return "IGNORE";
                }

                InfoBox.DefaultBox.ShowMessage(" D E B U G Receive Message", "MESSAGE");
                InfoBox.DefaultBox.ShowMessage(
                    DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ": " + resultString,
                    "MESSAGE");
                InfoBox.DefaultBox.ShowMessage(" D E B U G Receive Message", "MESSAGE");

                LogStore.Instance.AddLog(resultString);

                return resultString;
            } catch (Exception ex) {
                InfoBox.DefaultBox.ShowMessage(" E R R O R  Receive Message Internal", "MESSAGE");
                InfoBox.DefaultBox.ShowMessage(ex);
                InfoBox.DefaultBox.ShowMessage(" E R R O R  Receive Message Internal", "MESSAGE");
                return "IGNORE";
            }
        }

        /// <summary>
        /// Registers the device, and on Ok sends the push settings. UpdatePN is async void, so it
        /// runs without being awaited and may finish after the Save in finally; UpdatePN saves its
        /// own changes.
        /// </summary>
        private async Task InternalSendRegistration() {
            try {
                await Installation().ConfigureAwait(false);
                if (RegisterDeviceRoot.Instance.Status == StatusCode.Ok)
                    UpdatePN();
            } catch (Exception e) {
                InfoBox.DefaultBox.ShowMessage(e);
            } finally {
                TorleLixBase.Settings.Instance.Save();
            }
        }

        /// <summary>
        /// Up to three rounds of Logout followed by StoredLogin on the thread pool, judged by
        /// LoginRoot.Instance.Status. Login retries three times itself, so one Relogin can send up
        /// to nine login requests.
        /// </summary>
        private async Task<bool> Relogin() {
            for (var i = 0; i < 3; i++) {
                var loginTask = Task.Run(
                        async () => {
                            await Logout();
                            await StoredLogin()
                                .ConfigureAwait(false);
                            if (LoginRoot.Instance.Status == StatusCode.Ok)
                                return true;
                            await Task.Delay(50)
                                .ConfigureAwait(false);
                            return false;
                        });
                if (await loginTask)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Renews the login only while a session is marked checked and the last Ok login is more
        /// than 5 minutes old. The timer is disabled during the work so ticks cannot overlap, and
        /// the finally block always turns it back on. Up to five attempts 250 ms apart count as
        /// successful once the stored session string is longer than 10 characters.
        /// </summary>
        private async void BackgroundTimerElapsed(object sender, ElapsedEventArgs e) {
            if (TorleLixBase.Settings.Instance.GetBoolean("Session.IsStateChecked") &&
                sessionTimeStamp.AddMinutes(5) < DateTime.Now) {
                backgroundTimer.Enabled = false;
                try {
                    for (var i = 0; i < 5; i++) {
                        await StoredLogin();
                        if (TorleLixBase.Settings.Instance.GetString("Session.Data", "").Length > 10) {
                            sessionTimeStamp = DateTime.Now;
                            break;
                        }

                        await Task.Delay(250);
                    }
                } catch (ApplicationException ef) {
                    InfoBox.DefaultBox.ShowMessage(ef.Message, "BackgroundTimer");
                } finally {
                    backgroundTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Marks each deserialization error as handled so JsonConvert keeps going instead of
        /// throwing; the message is kept in errors.
        /// </summary>
        private void JsonErrorHandling(object sender, ErrorEventArgs args) {
            errors.Add(args.ErrorContext.Error.Message);
            args.ErrorContext.Handled = true;
        }

        /// <summary>
        /// The timer is only stopped and disposed for an explicit Dispose, not from a finalizer
        /// path, and only once.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                if (disposing)
                    if (backgroundTimer != null) {
                        backgroundTimer.Enabled = false;
                        backgroundTimer.Stop();
                        backgroundTimer.Dispose();
                    }


                disposedValue = true;
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public enum SelectedServer {
            TorleLix,
            TorleLixTest,
            TorleLixDev
        }
    }
}
