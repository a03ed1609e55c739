using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DortaTec.GlobalResources;
using DortaTec.Interfaces;
using DortaTec.Services;
using DortaTec.Views;
using EvdaVex.GlobalValues;
using EvdaVex.TorleLixBase;
using Firebase;
using Newtonsoft.Json;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DortaTec
{
    /// <summary>
    /// Hauptklasse der Applikation.
    /// Sie initialisiert alle Resourcen, lädt Informationen die zur Laufzeitzeit benötigt werden und zeigt mit der <see cref="MainPage"/> die erste Seite an.
    /// </summary>
    public partial class App : Application
    {
       /// <summary>
        /// Indiziert ob ein Debugger ist (<c>true</c>) oder nicht (<c>false</c>).
        /// </summary>
        public const bool IsDebugActive = true;
        
        /// <summary>
        /// Temporäre Seite für das <see cref="MainPage"/>-Modell.
        /// Sie kann mit der <see cref="PageCleaner"/>-Klasse zur Basis eines neue Navigation-Stacks gemacht werden.
        /// </summary>
        private Views.TorleLix tempPage;

        /// <summary>
        /// Temporär gespeichertes Push-Token.
        /// </summary>
        private static string pushTokenTemp = string.Empty;

        /// <summary>
        /// Initialisiert alle Ressourcen und Variablen.
        /// Zudem wird die <see cref="DortaTec.Views.MainPage"/> zur ersten Seite.
        /// </summary>
        public App()
        {
            InitGlobalValues();

            Translator.Instance.CreateCulture(false);

            ResourceContainer.AddAppXamlResources();
            // Pages that look resources up in the application's dictionary find the same ones.
            Resources.MergedDictionaries.Add(ResourceContainer.AppResources);
            ResourceContainer.LoadFontResources();

            MainPage = Views.MainPage.MainPageInstance;

            AppInstance = this;

            int timeout = 40000;

            string[] cmdArgs = Environment.GetCommandLineArgs();

            if (cmdArgs.Length > 0)
            {
                // The first command-line argument is taken as the executable path, and def.txt is
                // looked for in the same folder.
                var currentPath = new FileInfo(Path.Combine(Path.GetDirectoryName(new DirectoryInfo(cmdArgs[0]).FullName), "def.txt"));

                if (currentPath.Exists)
                {
                    var linesInFile = File.ReadAllLines(currentPath.FullName);

                    string timeoutFile = GetValueEntry(linesInFile, "timeout");
                    // When the timeout entry is missing or not a number, the 40000 default stays
                    // and is stored under Server.Timeout below.
                    if (Int32.TryParse(timeoutFile, out int timeoutValue))
                    {
                        timeout = timeoutValue;
                    }

                    string server = GetValueEntry(linesInFile, "server");
                    string listenCs = GetValueEntry(linesInFile, "listenCS");
                    string notificationHn = GetValueEntry(linesInFile, "notificationHN");
                    Constants.ServicePassword = GetValueEntry(linesInFile, "service");

                    // The file uses two levels: a line "server=A" names a key, and a line "A=B"
                    // holds the value, so server becomes "B". If no "A=" line exists, GetKeyValue
                    // returns "A" itself as the value.
                    server = GetKeyValue(linesInFile, server);
                    listenCs = GetKeyValue(linesInFile, listenCs);
                    notificationHn = GetKeyValue(linesInFile, notificationHn);

                    if (!string.IsNullOrEmpty(server))
                    {
                        // Properties.Add throws on an existing key, so a value already present is
                        // overwritten through the indexer instead.
                        if (!Current.Properties.ContainsKey("Server.Individual"))
                        {
                            Current.Properties.Add("Server.Individual", server);
                        }
                        else
                        {
                            Current.Properties["Server.Individual"] = server;
                        }

                        // Server.CurrentServer holds the name of another property key, not an
                        // address. StartLogin looks that key up again to show the server in its
                        // failure message.
                        Current.Properties["Server.CurrentServer"] = "Server.Individual";
                    }

                    if (!string.IsNullOrEmpty(listenCs))
                    {
                        Constants.ListenConnectionString = listenCs;
                    }

                    if (!string.IsNullOrEmpty(notificationHn))
                    {
                        Constants.NotificationHubName = notificationHn;
                    }
                }
            }

            if (!Current.Properties.ContainsKey("Server.Timeout"))
            {
                Current.Properties.Add("Server.Timeout", timeout);
            }
            else
            {
                Current.Properties["Server.Timeout"] = timeout;
            }

            // At start-up a login needs both waiting push data and the saved auto-logon switch.
            // AutoStart instead turns the switch on itself. It runs after def.txt is read, so it
            // asks the configured server.
            if (PushValuesKeys != null && PushValuesKeys.Count > 0 && IsAutoLogOn)
            {
                StartLogin();
            }
        }

        /// <summary>
        /// Aktuelle Instanz der App.
        /// </summary>
        public static App AppInstance { get; private set; }

        /// <summary>
        /// Ruft das Hauptseiten-Model ab oder legt es fest.
        /// </summary>
        public static ActivityScreenBase MainBasePage { get; set; }
        
        /// <summary>
        /// Ruft den aktuellen zu ziegenden Text auf der Überlagerung im Vollbildmodus ab oder legt ihn fest.
        /// </summary>
        public static string ActivityMessage { get; set; }

        /// <summary>
        /// Ruft die AppVersion auf der Überlagerung im Vollbildmodus ab oder legt sie fest.
        /// </summary> 
        public static string AppVersion { get; set; }

        /// <summary>
        /// Ruft den Messaging-Task ab oder legt ihn fest.
        /// </summary>
        public static FirebaseApp MessagingServer { get; set; }

        /// <summary>
        /// Ruft den ob die aktuelle Version selbsständig startet ab.
        /// </summary>
        public static bool IsAutoLogOn
        {
            get
            {
                return Settings.Instance.GetBoolean("Server.AutoLogOn");
            }
        }

        public static string Identifier
        {
            get
            {
                // Every read writes the encoded identifier back to the settings as a side effect.
                string id = WebUtility.UrlEncode(Utils.GetIdentifier());
                Settings.Instance.SetValue("Server.Identifier", id);
                return id;
            }
        }

        /// <summary>
        /// Ruft die ID der zuletzt gelöschten Anfrage ab oder legt sie fest.
        /// </summary>
        public static string RemovedRequestID { get; set; }
        
        /// <summary>
        /// Ruft ab oder legt fest, ob die Anfragenliste verändert wurde.
        /// </summary>
        public static bool RequestListChanged { get; set; }

        /// <summary>
        /// Ruft ab oder legt fest, ob die Anfragenverbindung gesperrt ist.
        /// </summary>
        public static bool ReadingLocked { get; set; }
       
        /// <summary>
        /// Ruft ab oder legt fest ob die Liste aktualisiert werden soll.
        /// </summary>
        public static bool RefreshRequired { get; set; }

        /// <summary>
        /// Ruft ab oder legt fest ob es sich um einen Administratoren-Log-In handelt.
        /// </summary>
        public static bool IsAdministration { get; set; }
        
        /// <summary>
        /// Ruft ab oder legt fest, ob die App beschäftigt ist.
        /// </summary>
        public static bool IsBusy { get; set; }

        /// <summary>
        /// Ruft die noch anzuzeigende Push-Nachrichten ab oder legt sie fest.
        /// </summary>
        public static List<string> PushMessages { get; set; }

        /// <summary>
        /// Temporäres Token für die Push-Nachrichten.
        /// Schreibt man ein Token wird es direkt zum aktuellen PushToken übertragen.
        /// </summary>
        public static string PushTokenTemp
        {
            get
            {
                if (string.IsNullOrEmpty(pushTokenTemp))
                {
                    return string.Empty;
                }

                // Example: the stored token "a:b-c" is URL-encoded to "a%3Ab-c", and both
                // replacements then turn it into "a_3Ab_c".
                return WebUtility.UrlEncode(pushTokenTemp).Replace("%", "_").Replace("-", "_");
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                pushTokenTemp = value;

                // Before Application.Current exists, the token is only kept in the field. It is
                // not copied to the settings-backed PushToken.
                if (Current != null)
                {
                    PushToken = pushTokenTemp;
                }
            }
        }

        /// <summary>
        /// Gespeichertes Push-Token für das Admin-Gerät.
        /// </summary>
        public static string PushToken
        {
            // The raw token is stored, and the encoded form is produced only on read, in the same
            // way as PushTokenTemp.
            get { return WebUtility.UrlEncode(Settings.Instance.GetString("Push.Token", "")).Replace("%", "_").Replace("-", "_"); }
            set
            {
                string currPushToken = Settings.Instance.GetString("Push.Token", "");

                // An unchanged non-empty token leaves the settings alone. Any other value,
                // including empty, moves the previous token to Push.OldToken and marks it for
                // sending.
                if (!string.IsNullOrEmpty(value) && currPushToken.Equals(value))
                {
                    return;
                }

                Settings.Instance.SetValue("Push.OldToken", currPushToken);

                Settings.Instance.SetValue("Push.Token", value);
                Settings.Instance.SetValue("Push.SendToken", true);
            }
        }

        /// <summary>
        /// Ruft ab oder legt fest wann TorleLix neu gestartet werden soll.
        /// </summary>
        public static bool Reload { get; set; }

        /// <summary>
        /// Aktuell genutze Bildschirmhöhe.
        /// </summary>
        public static int ScreenHeight { get; set; }

        /// <summary>
        /// Aktuell genutze Bildschirmbreite.
        /// </summary>
        public static int ScreenWidth { get; set; }
        
        /// <summary>
        /// Ruft ab oder legt fest, ob das Left-Menü erneut aufgebaut werden soll.
        /// </summary>
        public static bool LoadMenu { get; set; }
        
        public static List<KeyValuePair<string, string>> PushValuesKeys { get; set; }

        /// <summary>
        /// Ruft ab oder legt fest, ob das aktuelle Refreshen angehalten werden soll.
        /// </summary>
        public static bool IsRefreshingRunning { get; set; }
        
        /// <summary>
        /// Ruft ab oder legt fest, ob bereits eingeloggt wurde.
        /// </summary>
        public bool LoggedIn { get; set; }

        /// <summary>
        /// Ruft ab oder legt fest, welches Theme angewendet werden soll.
        /// </summary>
        public static Theme SelectedTheme { get; set; } = Theme.Light;

        /// <summary>
        /// Erneuter Aufruf ohne explizites Update, um bei Übergang in Vollbildmodus zu Login starten zu können
        /// </summary>
        public void AutoStart()
        {
            MainPage = Views.MainPage.MainPageInstance;

            // This runs without checking IsAutoLogOn, and it saves the switch as true for later
            // starts.
            if (PushValuesKeys != null && PushValuesKeys.Count > 0)
            {
                Settings.Instance.SetValue("Server.AutoLogOn", true);
                StartLogin();
            }
        }

        /// <summary>
        /// Aktivität bei App-Start
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            Theme theme = DependencyService.Get<IEnvironment>().GetOperatingSystemTheme();
            SetTheme(theme);
        }

        /// <summary>
        /// Aktivität bei erneutem App-Start
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // The theme is read again on resume because the system theme can change while the app
            // is in the background.
            Theme theme = DependencyService.Get<IEnvironment>().GetOperatingSystemTheme();
            SetTheme(theme);
        }

        private void SetTheme(Theme theme)
        {
            SelectedTheme = theme;
        }

        /// <summary>
        /// Ruft einen Wert in den gegebenen Strinng Array heraus
        /// </summary>
        /// <param name="lines">Zeilen</param>
        /// <param name="key">Such-Schlüssel</param>
        /// <returns></returns>
        private string GetValueEntry(string[] lines, string key)
        {
            // The "=" is part of the prefix, so "timeout" does not match a line such as
            // "timeoutX=". Matching is case-sensitive, the first matching line wins, and a missing
            // key gives an empty string. Example: "timeout=60000" gives "60000".
            key += "=";

            foreach (var line in lines)
            {
                if (line.StartsWith(key))
                {
                    return line.Substring(key.Length);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Versucht anhand der definierten Schlüssel den eigentlichen Wert heraus
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetKeyValue(string[] lines, string key)
        {
            // An empty key, for example a first-level entry that is missing, always yields an
            // empty string.
            if (!string.IsNullOrEmpty(key))
            {
                foreach (var line in lines)
                {
                    if (line.StartsWith($"{key}="))
                    {
                        if (line.Length > key.Length)
                        {
                            // Everything after the first "=" is the value, even if it contains
                            // further "=" characters.
                            key = line.Substring(key.Length + 1);
                        }
                        else
                        {
                            key = string.Empty;
                        }

                        break;
                    }
                }

                return key;
            }

            return string.Empty;
        }

        /// <summary>
        /// Startet den Login-Vorgang
        /// </summary>
        private async void StartLogin()
        {
            try
            {
                // The main page timer stays off while logging in and is switched back on only when
                // the login fails.
                Views.MainPage.TimerEnabled = false;

                if (await this.AutoLogin())
                {
                    await this.LoadMain();

                    await Task.Run(() =>
                    {
                        MainBasePage.BaseModel.SetBusyState(this, false, string.Empty);
                    })
                    .ConfigureAwait(false);
                }
                else
                {
                    Views.MainPage.TimerEnabled = true;

                    await Task.Run(() =>
                    {
                        // If Server.CurrentServer or the key it names is missing, the lookup
                        // throws. The awaited task passes that exception to the catch below.
                        string message = $"{ResourceContainer.AppResources["ActivityText.FailedLogin"]}{Environment.NewLine} '{Current.Properties[Current.Properties["Server.CurrentServer"].ToString()]}'";
                        MainBasePage.BaseModel.SetBusyState(this, true, message, 5);
                    })
                    .ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                InfoBox.DefaultBox.ShowMessage(e);
            }
        }

        /// <summary>
        /// Lade das Hauptdokument
        /// </summary>
        private async Task LoadMain()
        {
            await Task.Run(() =>
            {
                MainBasePage.BaseModel.SetBusyState(this, true, ResourceContainer.AppResources["ActivityText.DataTransfer"].ToString());
            })
            .ConfigureAwait(false);

            await Task.Run(() =>
            {
                // The page is built on the UI thread because it is a Xamarin.Forms view. The
                // culture is created with true first so that the page picks up the login language.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Translator.Instance.CreateCulture(true);
                    tempPage = new Views.TorleLix();
                    tempPage.Loaded += this.PageLoaded;
                });
            })
            .ConfigureAwait(false);
        }

        /// <summary>
        /// Auto-Login des gegenüber gespeicherter Credentials
        /// </summary>
        /// <returns><c>true</c>, wenn eine gültige Sitzung vorliegt,
        /// anderenfalls <c>false</c></returns>
        private async Task<bool> AutoLogin()
        {
            try
            {
                string sUser = Settings.Instance.GetString("Login.Username", "");
                string sPass = Settings.Instance.GetString("Login.Password", "");
                string language = Settings.Instance.GetString("Current.Language", "");
                await EvdaVex.GlobalValues.WebRequesterFactory.DefaultWebRequester.Login(sUser, sPass, language).ConfigureAwait(false);

                // A session string shorter than 15 characters counts as no valid session.
                if (Settings.Instance.GetString("Session.Data", "").Length < 15)
                {
                    return false;
                }

                return true;
            }
            catch (ApplicationException ae)
            {
                InfoBox.DefaultBox.ShowMessage(ae);
                return false;
            }
        }

        /// <summary>
        /// Initialisiert die Boolschen Server- und UI-Schalter
        /// </summary>
        private static void InitGlobalValues()
        {
            // The media plugin is initialised before any page is created, so pages can use it.
            CrossMedia.Current.Initialize();
            IsBusy = false;
            ActivityMessage = string.Empty;
            IsAdministration = false;

            AppVersion = "4.0.3.005";
        }

        /// <summary>
        /// Ladeereignis der temporären Seite
        /// </summary>
        /// <param name="sender">Sender-Instanz</param>
        /// <param name="e">Ereignismethode</param>
        private void PageLoaded(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The handler unsubscribes first, so a repeated Loaded event cannot rebuild the
                // navigation stack again.
                this.tempPage.Loaded -= this.PageLoaded;
                // The loaded page becomes the base of a new navigation stack below MainPage.
                PageCleaner.ClearNavigationStack(this.MainPage, tempPage, true);
            });
        }
    }
}
