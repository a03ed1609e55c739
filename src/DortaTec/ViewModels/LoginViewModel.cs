/*
 * Backs the login page: it holds the entered user name and password, the selected language and the
 * localized texts, and performs the server login. The constructor registers with the Translator
 * and translates at once. Init then loads the stored user name, loads the stored password only
 * when auto log-on is on, and sets the last language; the language setter saves it, switches the
 * thread culture and starts a translation run. WebLogin calls the web requester and judges success
 * by the length of the stored session data.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DortaTec.GlobalResources;
using DortaTec.Services;
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalResources;
using EvdaVex.GlobalValues;
using Xamarin.Forms;

namespace DortaTec.ViewModels
{
    /// <summary>
    /// ViewModel für die Anmeldung am Server.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Sprachentry.
        /// </summary>
        private LanguageEntry language;

        /// <summary>
        /// Bildquelle für das Logo.
        /// </summary>
        private ImageSource fileSource = null;

        /// <summary>
        /// Benutzerkennwort.
        /// </summary>
        private string password = string.Empty;

        /// <summary>
        /// String für den Benutzernamen.
        /// </summary>
        private string username = string.Empty;

        /// <summary>
        /// Text für den OK-Button.
        /// </summary>
        private string buttonText = string.Empty;

        /// <summary>
        /// Text für den Abbruchbutton
        /// </summary>
        private string cancelText = string.Empty;

        /// <summary>
        /// Text für die Auswahl der Login-Variante.
        /// </summary>
        private string loginText = string.Empty;

        /// <summary>
        /// Text für die Sprachauswahl.
        /// </summary>
        private string languageText = string.Empty;

        /// <summary>
        /// Text für stay logged options.
        /// </summary>
        private string stayLoggedText = string.Empty;

        /// <summary>
        /// Text für den Administration.
        /// </summary>
        private string adminText = string.Empty;

        /// <summary>
        /// 
        /// </summary>
        public LoginViewModel()
        {
            // Registration hands this view model to the Translator; the direct call fills the
            // texts right away rather than waiting for a translation run.
            Translator.Instance.RegisterPageForTranslate(this);

            StartTranslate();
        }

        /// <summary>
        /// 
        /// </summary>
        public static bool ToggleAdministration
        {
            // Static pass-through to App.IsAdministration; setting it raises no change
            // notification.
            get { return DortaTec.App.IsAdministration; }
            set
            {
                App.IsAdministration = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool StayLoggedIn
        {
            // The getter reads App.IsAutoLogOn, while the setter writes and saves the
            // Server.AutoLogOn setting and then notifies bindings.
            get
            {
                return App.IsAutoLogOn;
            }

            set
            {
                Settings.Instance.SetValue("Server.AutoLogOn", value);
                Settings.Instance.Save();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                SetProperty(ref password, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Username
        {
            get { return username; }
            set
            {
                SetProperty(ref username, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                SetProperty(ref buttonText, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string CancelText
        {
            get { return cancelText; }
            set
            {
                SetProperty(ref cancelText, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string LoginText
        {
            get { return loginText; }
            set
            {
                SetProperty(ref loginText, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string LanguageText
        {
            get { return languageText; }
            set
            {
                SetProperty(ref languageText, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string StayLoggedText
        {
            get { return stayLoggedText; }
            set
            {
                SetProperty(ref stayLoggedText, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string AdminText
        {
            get { return adminText; }
            set
            {
                SetProperty(ref adminText, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string ErrorText { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public LanguageEntry LanguageSelected
        {
            get
            {
                return language;
            }
            set
            {
                // The value must not be null, because its ShortName is read right after it is
                // stored. The setting is saved, only the current thread's culture changes, and a
                // translation run follows.
                SetProperty(ref language, value);
                Settings.Instance.SetValue("Current.Language", value.ShortName);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(value.ShortName);
                Translator.Instance.StartTranslation();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public ImageSource FileSource
        {
            get
            {
                return fileSource;
            }
            set
            {
                SetProperty(ref fileSource, value);
            }
        }

        /// <summary>
        /// Ausführung des Server-Login.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> WebLogin()
        {
            try
            {
                // ConfigureAwait(false) lets the rest of the method continue off the caller's
                // context.
                await WebRequesterFactory.DefaultWebRequester.Login(Username, Password, LanguageSelected.ShortName).ConfigureAwait(false);

                // Login counts as successful only when the stored Session.Data string has at least
                // 15 characters; with no stored value, the empty default fails.
                return Settings.Instance.GetString("Session.Data", "").Length >= 15;
            }
            catch (ApplicationException ex)
            {
                Services.InfoBox.DefaultBox.ShowMessage(ex.Message, "LOGIN");
                ErrorText = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Übersetze die Bezeichnungen für die
        /// Aktuelle Sprache.
        /// </summary>
        public override void StartTranslate()
        {
            base.StartTranslate();

            // Each text is read from the app resources for the language that is current when this
            // runs.
            Title = (ResourceContainer.AppResources["LoginPage.Title"]).ToString();
            CancelText = (ResourceContainer.AppResources["LoginPage.CancelText"]).ToString();
            LoginText = (ResourceContainer.AppResources["LoginPage.LoginText"]).ToString();
            StayLoggedText = (ResourceContainer.AppResources["LoginPage.SwitchText"]).ToString();
            AdminText = (ResourceContainer.AppResources["LoginPage.AdminText"]).ToString();
            LanguageText = (ResourceContainer.AppResources["LoginPage.Language"]).ToString();
            FileSource = ImageSource.FromFile((ResourceContainer.AppResources["Splash.TorleLix"]).ToString());
        }

        /// <summary>
        /// 
        /// </summary>
        public void Init()
        {
            // The resource text serves as the default user name when none is stored.
            Username = Settings.Instance.GetString("Login.Username", ResourceContainer.AppResources["LoginPage.Username"].ToString());

            // Without auto log-on the password field is cleared, so it has to be typed again.
            if (!App.IsAutoLogOn) 
            {
                Password = string.Empty;
            }
            else
            {
                Password = Settings.Instance.GetString("Login.Password", ResourceContainer.AppResources["LoginPage.Password"].ToString());
            }
            // Its setter saves the language, switches the culture and starts a translation run
            // that refreshes the texts above.
            LanguageSelected = LanguageStore.Instance.GetLastSelectedLanguage;
        }
    }
}
