/*
 * Backs the settings page. Switch properties read their state from the shared Settings store on
 * each get, and their setters write the new value, save the store and raise a change notification.
 * The three server switches form one radio group over a single stored server name. The auto-logon,
 * filter and push switches each map to one boolean entry, and the push switches also trigger a
 * push-notification update through the default web requester. The constructor registers the model
 * with the Translator and loads all captions from the application resources, and the IsVisible
 * flags, plus the two SettingsLabelVisible properties derived from them, are exposed for the view.
 */
using DortaTec.GlobalResources;
using DortaTec.Services;
using DortaTec.Views;
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalValues;
using System.Text;
using Xamarin.Forms;

namespace DortaTec.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// IsVisible0 and IsVisible7 to 9 only store their value and notify; IsVisible1 to 6 also
        /// raise a notification for a server switch.
        /// </summary>
        bool isVisible0 = false;
        public bool IsVisible0
        {
            get => isVisible0;
            set => SetProperty(ref isVisible0, value); 
        }

        bool isVisible1 = false;
        public bool IsVisible1
        {
            get => isVisible1;
            set
            {
                SetProperty(ref isVisible1, value);
                // Besides its own change, each set of IsVisible1 to 3 raises a change notification
                // for ServerSwitch1, and IsVisible4 to 6 do the same for ServerSwitch2, even when
                // the value did not change.
                OnPropertyChanged("ServerSwitch1"); 
            }
        }

        bool isVisible2 = false;
        public bool IsVisible2
        {
            get => isVisible2;
            set
            {
                SetProperty(ref isVisible2, value);
                OnPropertyChanged("ServerSwitch1"); 
            }
        }

        bool isVisible3 = false;
        public bool IsVisible3
        {
            get => isVisible3;
            set
            {
                SetProperty(ref isVisible3, value);
                OnPropertyChanged("ServerSwitch1"); 
            }
        }

        bool isVisible4 = false;
        public bool IsVisible4
        {
            get => isVisible4;
            set
            {
                SetProperty(ref isVisible4, value);
                OnPropertyChanged("ServerSwitch2"); 
            }
        }

        bool isVisible5 = false;
        public bool IsVisible5
        {
            get => isVisible5;
            set
            {
                SetProperty(ref isVisible5, value);
                OnPropertyChanged("ServerSwitch2"); 
            }
        }

        bool isVisible6 = false;
        public bool IsVisible6
        {
            get => isVisible6;
            set
            {
                SetProperty(ref isVisible6, value);
                OnPropertyChanged("ServerSwitch2"); 
            }
        }

        /// <summary>
        /// IsVisible7 to 9 start true, and the constructor then sets them to the inverse of
        /// App.IsAdministration.
        /// </summary>
        bool isVisible7 = true;
        public bool IsVisible7
        {
            get => isVisible7;
            set => SetProperty(ref isVisible7, value); 
        }

        bool isVisible8 = true;
        public bool IsVisible8
        {
            get => isVisible8;
            set => SetProperty(ref isVisible8, value); 
        }

        bool isVisible9 = true;
        public bool IsVisible9
        {
            get => isVisible9;
            set => SetProperty(ref isVisible9, value); 
        }


        /// <summary>
        /// Computed on each read and false only when IsVisible0 to 3 are all false; for example,
        /// IsVisible2 alone being true gives true.
        /// </summary>
        public bool SettingsLabelVisible1
        {
            get
            {
                if (IsVisible0 == false && IsVisible1 == false && IsVisible2 == false && IsVisible3 == false)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Same rule over IsVisible4 to 6: true as soon as any one of them is true.
        /// </summary>
        public bool SettingsLabelVisible2
        {
            get
            {
                if (IsVisible4 == false && IsVisible5 == false && IsVisible6 == false)
                    return false;
                return true;
            }
        }


        /// <summary>
        /// Caption strings start empty and are filled by StartTranslate from the application
        /// resources.
        /// </summary>
        string settingsLabel1 = string.Empty;
        public string SettingsLabel1
        {
            get => settingsLabel1;
            set => SetProperty(ref settingsLabel1, value); 
        }

        string settingsLabel2 = string.Empty;
        public string SettingsLabel2
        {
            get => settingsLabel2;
            set => SetProperty(ref settingsLabel2, value); 
        }

        string settingsLabel3 = string.Empty;
        public string SettingsLabel3
        {
            get => settingsLabel3;
            set => SetProperty(ref settingsLabel3, value); 
        }


        string serverSwitchText1 = string.Empty;
        public string ServerSwitchText1
        {
            get => serverSwitchText1;
            set => SetProperty(ref serverSwitchText1, value); 
        }

        string serverSwitchText2 = string.Empty;
        public string ServerSwitchText2
        {
            get => serverSwitchText2;
            set => SetProperty(ref serverSwitchText2, value); 
        }


        string serverSwitchText3 = string.Empty;
        public string ServerSwitchText3
        {
            get => serverSwitchText3;
            set => SetProperty(ref serverSwitchText3, value); 
        }

        string serverSwitchText4 = string.Empty;
        public string ServerSwitchText4
        {
            get => serverSwitchText4;
            set => SetProperty(ref serverSwitchText4, value); 
        }

        string serverSwitchText5 = string.Empty;
        public string ServerSwitchText5
        {
            get => serverSwitchText5;
            set => SetProperty(ref serverSwitchText5, value); 
        }

        string serverSwitchText6 = string.Empty;
        public string ServerSwitchText6
        {
            get => serverSwitchText6;
            set => SetProperty(ref serverSwitchText6, value); 
        }

        string serverSwitchAutoLogOnText = string.Empty;
        public string ServerSwitchAutoLogOnText
        {
            get => serverSwitchAutoLogOnText;
            set => SetProperty(ref serverSwitchAutoLogOnText, value); 
        }

        string pushSwitchText1 = string.Empty;
        public string PushSwitchText1
        {
            get => pushSwitchText1;
            set => SetProperty(ref pushSwitchText1, value); 
        }

        string pushSwitchText2 = string.Empty;
        public string PushSwitchText2
        {
            get => pushSwitchText2;
            set => SetProperty(ref pushSwitchText2, value); 
        }

        string pushSwitchText3 = string.Empty;
        public string PushSwitchText3
        {
            get => pushSwitchText3;
            set => SetProperty(ref pushSwitchText3, value);
        }

        /// <summary>
        /// ServerSwitch1 to 3 act as one radio group: each getter compares the single stored server
        /// name with its own index. An assignment that differs from the getter selects that
        /// switch's server and refreshes all three; the value a switch only takes over from the
        /// getter when it is bound changes nothing.
        /// </summary>
        public bool ServerSwitch1
        {
            // Example: a stored Server.Testsystem makes ServerSwitch2 true and the other two
            // false; assigning true to ServerSwitch1 then stores Server.Develop, and the refresh
            // turns ServerSwitch2 off.
            get => GetActualServerIndex() == 1; 
            // Assigning false to the switch that is on still differs from its getter, so it stores
            // that same server again and the refresh shows the switch on; a switch can be left
            // only by turning another one on.
            set { if (value != ServerSwitch1) SetActualServer(1); }
        }

        public bool ServerSwitch2
        {
            get => GetActualServerIndex() == 2; 
            set { if (value != ServerSwitch2) SetActualServer(2); }
        }

        public bool ServerSwitch3
        {
            // Index 3 is also the fallback of GetActualServerIndex, so this switch is on for any
            // stored name other than the two named ones.
            get => GetActualServerIndex() == 3; 
            set { if (value != ServerSwitch3) SetActualServer(3); }
        }

        public bool ServerSwitchAutoLogOn
        {
            // Auto-logon and ServerSwitch4 to 6 map one-to-one to boolean store entries; their
            // setters write and save even when the value is unchanged.
            get => Settings.Instance.GetBoolean("Server.AutoLogOn");
            set => SetSettingsSwitch("ServerSwitchAutoLogOn", "Server.AutoLogOn", value);
        }

        public bool ServerSwitch4
        {
            get => Settings.Instance.GetBoolean("Filter.SSLNotActive");
            set => SetSettingsSwitch("ServerSwitch4", "Filter.SSLNotActive", value);
        }

        public bool ServerSwitch5
        {
            get => Settings.Instance.GetBoolean("Filter.IsFilterOnlineBox");
            set => SetSettingsSwitch("ServerSwitch5", "Filter.IsFilterOnlineBox", value);
        }

        public bool ServerSwitch6
        {
            get => Settings.Instance.GetBoolean("Filter.ShowOffline");
            set => SetSettingsSwitch("ServerSwitch6", "Filter.ShowOffline", value);
        }

        public bool PushServiceSwitch1
        {
            get => Settings.Instance.GetBoolean("Push.ServiceRequest");
            set
            {
                // In administration mode the assignment is dropped: nothing is stored and no
                // update is sent.
                if (App.IsAdministration)
                    return;
                // An unchanged value returns early, so writing back the same value neither saves
                // the store nor calls UpdatePN.
                if (PushServiceSwitch1 == value)
                    return;
                SetSettingsSwitch("PushServiceSwitch1", "Push.ServiceRequest", value);
                // Runs after SetSettingsSwitch, so the new push setting is already saved when the
                // update is requested.
                SetPushNotification();              
            }
        }

        public bool PushServiceSwitch2
        {
            get => Settings.Instance.GetBoolean("Push.StandStill");
            set
            {
                if (App.IsAdministration)
                    return;
                if (PushServiceSwitch2 == value)
                    return;
                SetSettingsSwitch("PushServiceSwitch2", "Push.StandStill", value);
                SetPushNotification();
            }
        }

        public bool PushServiceSwitch3
        {
            get => Settings.Instance.GetBoolean("Push.Alarm");
            set
            {
                if (App.IsAdministration)
                    return;
                if (PushServiceSwitch3 == value)
                    return;
                SetSettingsSwitch("PushServiceSwitch3", "Push.Alarm", value);
                SetPushNotification();
            }
        }

        public SettingsViewModel()
        {
            // Captions are filled immediately by the direct StartTranslate call that follows.
            Translator.Instance.RegisterPageForTranslate(this);
            StartTranslate();
            // The backing fields are written directly, bypassing SetProperty, so no change
            // notification is raised; in administration mode all three become false.
            isVisible7 = !App.IsAdministration;
            isVisible8 = !App.IsAdministration;
            isVisible9 = !App.IsAdministration;
        }

        public override void StartTranslate()
        {
            // The base implementation runs first. Each caption then goes through its property
            // setter, so every changed text raises a notification. Title is set here too, from the
            // SettingsPage.Title resource.
            base.StartTranslate();
            Title = ResourceContainer.AppResources["SettingsPage.Title"].ToString();
            SettingsLabel1 = ResourceContainer.AppResources["SettingsPage.SettingsLabel1"].ToString();
            ServerSwitchText1 = ResourceContainer.AppResources["SettingsPage.Switch1.Text"].ToString();
            ServerSwitchText2 = ResourceContainer.AppResources["SettingsPage.Switch2.Text"].ToString();
            ServerSwitchText3 = ResourceContainer.AppResources["SettingsPage.Switch3.Text"].ToString();
            ServerSwitchAutoLogOnText = ResourceContainer.AppResources["SettingsPage.SwitchAutoLogOn.Text"].ToString();
            SettingsLabel2 = ResourceContainer.AppResources["SettingsPage.SettingsLabel2"].ToString();
            ServerSwitchText4 = ResourceContainer.AppResources["SettingsPage.Switch4.Text"].ToString();
            ServerSwitchText5 = ResourceContainer.AppResources["SettingsPage.Switch5.Text"].ToString();
            ServerSwitchText6 = ResourceContainer.AppResources["SettingsPage.Switch6.Text"].ToString();
            SettingsLabel3 = ResourceContainer.AppResources["SettingsPage.SettingsLabel3"].ToString();
            PushSwitchText1 = ResourceContainer.AppResources["SettingsPage.PushServiceSwitch1.Text"].ToString();
            PushSwitchText2 = ResourceContainer.AppResources["SettingsPage.PushServiceSwitch2.Text"].ToString();
            PushSwitchText3 = ResourceContainer.AppResources["SettingsPage.PushServiceSwitch3.Text"].ToString();
        }

        static int GetActualServerIndex()
        {
            // An unset entry, or any name other than the two listed, gives 3.
            switch (Settings.Instance.GetString("Server.CurrentServer", ""))
            {
                case "Server.Develop":
                    return 1;
                case "Server.Testsystem":
                    return 2;
                default:
                    return 3;
            }
        }

        void SetPushNotification()
        {
            // Passes nothing to UpdatePN; every caller has already saved the new switch value to
            // the store.
            WebRequesterFactory.DefaultWebRequester.UpdatePN();
        }

        void SetActualServer(int serverindex)
        {
            // Index 1 maps to Server.Develop and index 2 to Server.Testsystem; any other index
            // stores Server.Productive, which GetActualServerIndex reads back as 3.
            switch (serverindex)
            {
                case 1:
                    Settings.Instance.SetValue("Server.CurrentServer", "Server.Develop");
                    break;
                case 2:
                    Settings.Instance.SetValue("Server.CurrentServer", "Server.Testsystem");
                    break;
                default:
                    Settings.Instance.SetValue("Server.CurrentServer", "Server.Productive");
                    break;
            }
            // Save runs before the notifications, and all three switches are refreshed because a
            // change of the one stored name can flip any of them.
            Settings.Instance.Save();
            OnPropertyChanged("ServerSwitch1");
            OnPropertyChanged("ServerSwitch2");
            OnPropertyChanged("ServerSwitch3");
        }

        /// <summary>
        /// propertyName is the property to announce and entry is the store key; the value is
        /// stored, saved and then announced, in that order.
        /// </summary>
        void SetSettingsSwitch(string propertyName,string entry,bool newValue)
        {
            Settings.Instance.SetValue(entry, newValue);
            Settings.Instance.Save();
            OnPropertyChanged(propertyName);
        }
    }
}
