/*
 * Exposes the user's profile values, which are stored in Settings under fixed string keys. Getters
 * read Settings on every access, so the values are never cached here. Each setter writes through
 * to Settings and then raises change notification by property name. The constructor registers the
 * object for translation and runs it once, so Title already holds translated text when the object
 * is created.
 */
using System.Text;
using DortaTec.GlobalResources;
using EvdaVex.TorleLixBase;
using Xamarin.Forms;

namespace DortaTec.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        public ProfileViewModel()
        {
            Translator.Instance.RegisterPageForTranslate(this);
            // Runs right after registration, so Title is set without waiting for a later
            // translation pass.
            StartTranslate();
        }

        public string Profilename
        {
            get
            {
                // Read-only: it shows the login user name and gives an empty string when none is
                // stored.
                return Settings.Instance.GetString("Login.Username", string.Empty);
            }
        }

        public ImageSource ProfileImage
        {
            get
            {
                string iconPath = Settings.Instance.GetString("Profile.ImageSourcePath", string.Empty);
                // A missing or empty stored path falls back to the default icon named in the app
                // resources.
                if (string.IsNullOrEmpty(iconPath))
                {
                    return ImageSource.FromFile(ResourceContainer.AppResources["ProfilePage.Image.Icon"].ToString());
                }

                return ImageSource.FromFile(iconPath);
            }
        }

        public string ProfileImagePath 
        {
            get 
            {
                return Settings.Instance.GetString("Profile.ImageSourcePath", ""); 
            }
            set 
            { 
                // No comparison with the old value is made, so assigning the same value still
                // writes and notifies.
                Settings.Instance.SetValue("Profile.ImageSourcePath", value);
                OnPropertyChanged("ProfileImagePath");
                // ProfileImage is derived from the same settings key, so it is notified too;
                // otherwise a bound image would keep showing the old picture.
                OnPropertyChanged("ProfileImage");
            }
        }

        public string Name
        {
            get { return Settings.Instance.GetString("Profile.Name", ""); }
            set
            {
                Settings.Instance.SetValue("Profile.Name", value);
                OnPropertyChanged("Name");
            }
        }

        public string Telefon
        {
            get {
                return Settings.Instance.GetString("Profile.Telefon", "");
            }
            set {
                Settings.Instance.SetValue("Profile.Telefon", value);
                OnPropertyChanged("Telefon");
            }
        }

        public string EMail
        {
            get {
                return Settings.Instance.GetString("Profile.EMail", "");
            }
            set {
                Settings.Instance.SetValue("Profile.EMail", value);
                OnPropertyChanged("EMail");
            }
        }


        public override void StartTranslate()
        {
            base.StartTranslate();
            // Runs after the base translation step so this page's title comes from its own
            // resource key.
            Title = ResourceContainer.AppResources["Menu.Profile.Text"].ToString();
        }
    }
}
