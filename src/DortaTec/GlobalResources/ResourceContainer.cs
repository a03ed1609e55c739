/*
 * Builds one shared Xamarin.Forms ResourceDictionary that holds the app's colors, image asset
 * names, font settings and localized texts, and reads values back from it. Colors and images are
 * loaded together by AddAppXamlResources, fonts by LoadFontResources, and texts by
 * LoadCultureResources, which picks one language column out of the pipe-separated rows in
 * ResourceData.TextData. Colors and fonts are only added when their key is absent, while images
 * and texts overwrite existing keys, so calling the text loader again with another culture
 * replaces the earlier translations. GetDeviceText serves lookups with a phone-specific variant
 * and falls back to the key itself, and the public GetResources overload returns the same
 * per-language text table as a standalone sorted list without touching the shared dictionary.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using Xamarin.Forms;
using DortaTec.Extensions;

namespace DortaTec.GlobalResources
{
    public static class ResourceContainer
    {
        /// <summary>
        /// Single dictionary that every loader in this class writes into and GetDeviceText reads
        /// from; the field is readonly but its contents change with each load call.
        /// </summary>
        public static readonly ResourceDictionary AppResources = new ResourceDictionary();
        /// <summary>
        /// Culture passed to the last LoadCultureResources call; stays null until that method has
        /// run, and only its two-letter language name is used for the lookup.
        /// </summary>
        public static CultureInfo StoredCultureInfo { get; private set; }

        public static void AddAppXamlResources()
        {
            AddColorResources();
            AddImageResources();
        }


        /// <summary>
        /// Must receive a non-null culture because its TwoLetterISOLanguageName is read right away;
        /// calling it again with a different culture swaps every text in AppResources, since the
        /// text loader overwrites existing keys.
        /// </summary>
        public static void LoadCultureResources(CultureInfo info)
        {

            StoredCultureInfo = info;

            GetResources(AppResources, StoredCultureInfo.TwoLetterISOLanguageName);
        }

        public static void LoadFontResources()
        {

            AddFontResources();
        }

        /// <summary>
        /// Returns the stored value as a string, never null for a missing key: on phones and
        /// unsupported idioms a key with the ".Phone" suffix is tried first, then the plain key,
        /// then the key itself. Example: for "Menu.Title" on a phone, "Menu.Title.Phone" wins if
        /// present; on a tablet only "Menu.Title" is checked, and if that is also absent the text
        /// "Menu.Title" comes back.
        /// </summary>
        public static string GetDeviceText(string key)
        {
            if (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Unsupported)
            {
                if (AppResources.ContainsKey(key + ".Phone"))
                {
                    return AppResources[key + ".Phone"].ToString();
                }
            }
            // Values are stored as objects, so a Color or float entry comes back through its own
            // ToString rather than as a text.
            if (AppResources.ContainsKey(key))
            {
                return AppResources[key].ToString();
            }
            return key;
        }

        /// <summary>
        /// Works out the language column and fallbacks the same way as the private GetResources
        /// overload, but fills a new SortedList keyed by the first column instead of AppResources.
        /// Because SortedList.Add throws on a repeated key, every row's first field must be unique
        /// here, unlike the dictionary path, which simply overwrites.
        /// </summary>
        public static System.Collections.Generic.SortedList<string, string> GetResources(string languageShort)
        {
            System.Collections.Generic.SortedList<string, string> dict = new System.Collections.Generic.SortedList<string, string>();

            // The column index starts at 0 and is raised before each comparison, so a match on the
            // n-th entry of ResourceData.Languages picks column n; column 0 holds the key.
            // Example: with Languages {"de","en"} and "EN", the loop ends with language = 2.
            int language = 0;
            bool getResource = false;
            foreach (string lang in ResourceData.Languages)
            {
                language++;
                // Comparison is case-insensitive because both sides are lowered before the
                // equality check.
                if (lang.ToLower() == languageShort.ToLower())
                {
                    getResource = true;
                    break;
                }
            }

            // An unknown language code falls back to column 1, the first language listed.
            if (!getResource)
            {
                language = 1;
            }

            // Each line of TextData is one record; with StringSplitOptions.None, empty lines are
            // kept as records too, so every line, including a trailing one, must have at least
            // language + 1 pipe-separated fields or the index below throws.
            string[] data = ResourceData.TextData.Split(Environment.NewLine, StringSplitOptions.None);
            foreach (string d in data)
            {
                string[] item = d.Split("|".ToCharArray());
                // An empty translation falls back to the key itself. Example: the row "Ok|Okay|"
                // read at column 2 yields "Ok", while column 1 yields "Okay".
                string value = string.IsNullOrEmpty(item[language]) ? item[0] : item[language];
                dict.Add(item[0], value);
            }
            return dict;
        }

        #region Images

        /// <summary>
        /// Maps logical image keys to asset paths under "Assets/". Every entry goes through
        /// LoadImageNameResource with reload true, so a key that is already present is overwritten
        /// rather than rejected, and on Android only the file name part is stored (see
        /// LoadTextResource).
        /// </summary>
        private static void AddImageResources()
        {
            // Prefix shared by every image path below; on Android this part is cut away again by
            // the split in LoadTextResource.
            string path = "Assets/";
            LoadImageNameResource(AppResources, "Splash.Alarm", path + "Splash/alarm.png", true);
            LoadImageNameResource(AppResources, "Splash.Logo", path + "Splash/torlelix_logo.png", true);
            LoadImageNameResource(AppResources, "Splash.TorleLix", path + "Splash/torlelix_splash.png", true);
            LoadImageNameResource(AppResources, "Splash.Machine", path + "Splash/splash_machine.png", true);
            LoadImageNameResource(AppResources, "Splash.Request", path + "Splash/Splash_request.png", true);
            LoadImageNameResource(AppResources, "Tree.Minus", path + "TabIcon/up.png", true);
            LoadImageNameResource(AppResources, "Tree.Plus", path + "TabIcon/down.png", true);
            LoadImageNameResource(AppResources, "State.Machine.Default", path + "TabIcon/detail_machine.png", true);
            LoadImageNameResource(AppResources, "State.Machine.Selected", path + "TabIcon/detail_machine_selected.png", true);
            LoadImageNameResource(AppResources, "State.Robot.Default", path + "TabIcon/detail_robot.png", true);
            LoadImageNameResource(AppResources, "State.Robot.Selected", path + "TabIcon/detail_robot_selected.png", true);
            LoadImageNameResource(AppResources, "State.Unknown.Default", path + "TabIcon/detail_unknown.png", true);
            LoadImageNameResource(AppResources, "State.Unknown.Selected", path + "TabIcon/detail_unknown_selected.png", true);
            LoadImageNameResource(AppResources, "State.Alarm.Default", path + "TabIcon/detail_alarm.png", true);
            LoadImageNameResource(AppResources, "State.Alarm.Selected", path + "TabIcon/detail_alarm_selected.png", true);
            LoadImageNameResource(AppResources, "State.Request.Default", path + "TabIcon/detail_request.png", true);
            LoadImageNameResource(AppResources, "State.Request.Selected", path + "TabIcon/detail_request_selected.png", true);
            LoadImageNameResource(AppResources, "State.NewRequest.Default", path + "TabIcon/detail_plus.png", true);
            LoadImageNameResource(AppResources, "State.NewRequest.Selected", path + "TabIcon/detail_plus_selected.png", true);
            LoadImageNameResource(AppResources, "State.Alarm.Gray", path + "State/alarm_gray.png", true);
            LoadImageNameResource(AppResources, "State.Alarm.Green", path + "State/alarm_green.png", true);
            LoadImageNameResource(AppResources, "State.Alarm.White", path + "State/alarm_white.png", true);
            LoadImageNameResource(AppResources, "State.Run", path + "State/machine_run.png", true);
            LoadImageNameResource(AppResources, "State.Stop", path + "State/machine_stop.png", true);
            LoadImageNameResource(AppResources, "State.Offline", path + "State/machine_offline_nodata.png", true);
            LoadImageNameResource(AppResources, "State.Unknown", path + "State/machine_unknown.png", true);
            LoadImageNameResource(AppResources, "State.Run.White", path + "State/machine_run_white.png", true);
            LoadImageNameResource(AppResources, "State.Stop.White", path + "State/machine_stop_white.png", true);
            LoadImageNameResource(AppResources, "State.Offline.White", path + "State/machine_offline_nodata_white.png", true);
            LoadImageNameResource(AppResources, "State.Unknown.White", path + "State/machine_unknown_white.png", true);
            LoadImageNameResource(AppResources, "State.Compliance", path + "State/compliance.png", true);
            LoadImageNameResource(AppResources, "State.Contract.Locked", path + "State/contract_locked.png", true);
            LoadImageNameResource(AppResources, "State.Request", path + "State/request.png", true);
            LoadImageNameResource(AppResources, "State.Request.Unselected", path + "State/request_unselected.png", true);
            LoadImageNameResource(AppResources, "State.Request.Black", path + "State/request_black.png", true);
            LoadImageNameResource(AppResources, "State.Request.Red", path + "State/request_red.png", true);
            LoadImageNameResource(AppResources, "State.Request.Yellow", path + "State/request_yellow.png", true);
            LoadImageNameResource(AppResources, "State.Request.Gray", path + "State/request_gray.png", true);
            LoadImageNameResource(AppResources, "State.Request.Green", path + "State/request_green.png", true);
            LoadImageNameResource(AppResources, "State.Request.White", path + "State/request_white.png", true);
            LoadImageNameResource(AppResources, "State.Machine.White", path + "State/machine_white.png", true);
            LoadImageNameResource(AppResources, "State.Machine.White", path + "State/machine_white.png", true);
            LoadImageNameResource(AppResources, "State.NewRequest.White", path + "State/new_white.png", true);
            LoadImageNameResource(AppResources, "State.Technican.Blue", path + "State/state_technician.png", true);
            LoadImageNameResource(AppResources, "Menu.Overview.Icon", path + "Menu/overview.png", true);
            LoadImageNameResource(AppResources, "Menu.Request.Icon", path + "Menu/request.png", true);
            LoadImageNameResource(AppResources, "Menu.ServerSettings.Icon", path + "Menu/serversettings.png", true);
            LoadImageNameResource(AppResources, "Menu.PushNotifications.Icon", path + "Menu/pushnotifications.png", true);
            LoadImageNameResource(AppResources, "Menu.Profile.Icon", path + "Menu/profile.png", true);
            LoadImageNameResource(AppResources, "Menu.Logout.Icon", path + "Menu/logout.png", true);
            LoadImageNameResource(AppResources, "Menu.Header.Image", path + "Menu/header_login.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-PIC", path + "MachineDetail/zenvarel_epic.png", true);
            LoadImageNameResource(AppResources, "DetailImage.VIPER", path + "MachineDetail/zenvarel_viper.png", true);
            LoadImageNameResource(AppResources, "DetailImage.EASIX", path + "MachineDetail/zenvarel_easix.png", true);
            LoadImageNameResource(AppResources, "DetailImage.DEFAULTROBOT", path + "MachineDetail/robot_detail.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-DUO", path + "MachineDetail/zenvarel_e-duo.png", true);
            LoadImageNameResource(AppResources, "DetailImage.V-DUO", path + "MachineDetail/zenvarel_v-duo.png", true);
            LoadImageNameResource(AppResources, "DetailImage.DUO", path + "MachineDetail/zenvarel_duo.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-VICTORY_COMBI", path + "MachineDetail/zenvarel_e-victory_combi.png", true);
            LoadImageNameResource(AppResources, "DetailImage.VICTORY_COMBI", path + "MachineDetail/zenvarel_victory_combi.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-VICTORY", path + "MachineDetail/zenvarel_e-victory.png", true);
            LoadImageNameResource(AppResources, "DetailImage.VICTORY", path + "MachineDetail/zenvarel_victory.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-MAC", path + "MachineDetail/zenvarel_e-mac.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-SPEED", path + "MachineDetail/zenvarel_e-speed.png", true);
            LoadImageNameResource(AppResources, "DetailImage.SPEED", path + "MachineDetail/zenvarel_speed.png", true);
            LoadImageNameResource(AppResources, "DetailImage.ELAST", path + "MachineDetail/zenvarel_elast.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-MOTION_TL", path + "MachineDetail/zenvarel_e-motionTL.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-MOTION", path + "MachineDetail/zenvarel_e-motion.png", true);
            LoadImageNameResource(AppResources, "DetailImage.E-WIN", path + "MachineDetail/zenvarel_e-win.png", true);
            LoadImageNameResource(AppResources, "DetailImage.T-WIN", path + "MachineDetail/zenvarel_t-win.png", true);
            LoadImageNameResource(AppResources, "DetailImage.INSERT", path + "MachineDetail/zenvarel_insert.png", true);
            LoadImageNameResource(AppResources, "DetailImage.FLEXSEAL", path + "MachineDetail/zenvarel_flexseal.png", true);
            LoadImageNameResource(AppResources, "DetailImage.DEFAULT", path + "MachineDetail/zenvarel_default.png", true);
            // The "Image.*" keys mirror the "DetailImage.*" keys above with the same suffixes but
            // point to the Machine folder, so code can switch between the two sets by changing
            // only the prefix.
            LoadImageNameResource(AppResources, "Image.E-PIC", path + "Machine/e-pic.png", true);
            LoadImageNameResource(AppResources, "Image.VIPER", path + "Machine/viper.png", true);
            LoadImageNameResource(AppResources, "Image.EASIX", path + "Machine/easix.png", true);
            LoadImageNameResource(AppResources, "Image.DEFAULTROBOT", path + "Machine/robot_circle.png", true);
            LoadImageNameResource(AppResources, "Image.E-DUO", path + "Machine/e-duo.png", true);
            LoadImageNameResource(AppResources, "Image.V-DUO", path + "Machine/v-duo.png", true);
            LoadImageNameResource(AppResources, "Image.DUO", path + "Machine/duo.png", true);
            LoadImageNameResource(AppResources, "Image.E-VICTORY_COMBI", path + "Machine/e-victory_combi.png", true);
            LoadImageNameResource(AppResources, "Image.VICTORY_COMBI", path + "Machine/victory_combi.png", true);
            LoadImageNameResource(AppResources, "Image.E-VICTORY", path + "Machine/e-victory.png", true);
            LoadImageNameResource(AppResources, "Image.VICTORY", path + "Machine/victory.png", true);
            LoadImageNameResource(AppResources, "Image.E-MAC", path + "Machine/e-mac.png", true);
            LoadImageNameResource(AppResources, "Image.E-SPEED", path + "Machine/e-speed.png", true);
            LoadImageNameResource(AppResources, "Image.SPEED", path + "Machine/speed.png", true);
            LoadImageNameResource(AppResources, "Image.ELAST", path + "Machine/elast.png", true);
            LoadImageNameResource(AppResources, "Image.E-MOTION_TL", path + "Machine/e-motion_tl.png", true);
            LoadImageNameResource(AppResources, "Image.E-MOTION", path + "Machine/e-motion.png", true);
            LoadImageNameResource(AppResources, "Image.E-WIN", path + "Machine/e-win.png", true);
            LoadImageNameResource(AppResources, "Image.T-WIN", path + "Machine/t-win.png", true);
            LoadImageNameResource(AppResources, "Image.INSERT", path + "Machine/insert.png", true);
            LoadImageNameResource(AppResources, "Image.FLEXSEAL", path + "Machine/flexseal.png", true);
            LoadImageNameResource(AppResources, "Image.DEFAULT", path + "Machine/defaultmachine.png", true);
            LoadImageNameResource(AppResources, "Box.Offline", path + "BoxState/abox_offline.png", true);
            LoadImageNameResource(AppResources, "Box.Online", path + "BoxState/abox_online.png", true);
            LoadImageNameResource(AppResources, "Icon.Menu", path + "Toolbar/ic_action_navigation_menu.png", true);
            LoadImageNameResource(AppResources, "Icon.Refresh", path + "Toolbar/si_refreseh_white_24px.png", true);
            LoadImageNameResource(AppResources, "Icon.Back", path + "Toolbar/ic_action_navigation_arrow_back.png", true);
            LoadImageNameResource(AppResources, "Icon.Edit", path + "Toolbar/ic_action_edit.png", true);
            LoadImageNameResource(AppResources, "Icon.Cancel", path + "Toolbar/ic_action_cancel.png", true);
            LoadImageNameResource(AppResources, "Icon.Ok", path + "Toolbar/ic_action_finish_request.png", true);
            LoadImageNameResource(AppResources, "Icon.Camera", path + "Toolbar/ic_action_image_camera_alt.png", true);
            LoadImageNameResource(AppResources, "Icon.NoCamera", path + "Toolbar/no_camera.png", true);
            LoadImageNameResource(AppResources, "Icon.AddComment", path + "Toolbar/ic_action_add.png", true);
            LoadImageNameResource(AppResources, "Icon.Document", path + "Toolbar/ic_action_attach_file.png", true);
            LoadImageNameResource(AppResources, "Icon.AddAttachment", path + "Toolbar/si_add_circle_24px.png", true);
            LoadImageNameResource(AppResources, "Icon.AddRequest", path + "Toolbar/si_add_circle_white_24px.png", true);
            LoadImageNameResource(AppResources, "Icon.Send", path + "Toolbar/si_send_white_24px.png", true);
            LoadImageNameResource(AppResources, "Icon.Delete", path + "Toolbar/delete_48.png", true);
            LoadImageNameResource(AppResources, "DevicePage.Production.Icon", path + "Details/production.png", true);
            LoadImageNameResource(AppResources, "DevicePage.Cycle.Icon", path + "Details/cycle.png", true);
            LoadImageNameResource(AppResources, "ProfilePage.Image.Icon", path + "Profile/placeholder.png", true);
            LoadImageNameResource(AppResources, "ProfilePage.Name.Icon", path + "Profile/name.png", true);
            LoadImageNameResource(AppResources, "ProfilePage.Telefon.Icon", path + "Profile/phone.png", true);
            LoadImageNameResource(AppResources, "ProfilePage.EMail.Icon", path + "Profile/email.png", true);
            LoadImageNameResource(AppResources, "IndicatorImage", path + "Activity/wait.png", true);
            // Several keys here reuse a file already registered under another key; each key keeps
            // its own entry pointing to the same path.
            LoadImageNameResource(AppResources, "NewRequest.Image.Icon", path + "Profile/name.png", true);
            LoadImageNameResource(AppResources, "NewRequest.Telefon.Icon", path + "Profile/phone.png", true);
            LoadImageNameResource(AppResources, "NewRequest.State.Icon", path + "Machine/defaultmachine.png", true);
            LoadImageNameResource(AppResources, "Request.StartTime.Icon", path + "Request/ic_action_start_time.png", true);
            LoadImageNameResource(AppResources, "Request.Telefon.Icon", path + "Request/ic_action_phone.png", true);
            LoadImageNameResource(AppResources, "Request.ContactData.Icon", path + "Request/ic_action_contact_data.png", true);
            LoadImageNameResource(AppResources, "Request.State.Icon", path + "Request/ic_action_reqeust_state.png", true);
            LoadImageNameResource(AppResources, "Request.ErrorDescrtiption.Icon", path + "Request/ic_action_action_desc.png", true);
            LoadImageNameResource(AppResources, "Request.Doings.Icon", path + "Request/ic_action_action_speaker_notes.png", true);
            LoadImageNameResource(AppResources, "Request.Comment.Icon", path + "Toolbar/ic_comment_grey.png", true);
            LoadImageNameResource(AppResources, "Request.Report.Icon", path + "Toolbar/si_report_problem_24px.png", true);
            LoadImageNameResource(AppResources, "Request.Attachments.Icon", path + "Toolbar/si_attachment_grey_24px.png", true);
            LoadImageNameResource(AppResources, "AttachmentDialog.DialogIcon1", path + "Toolbar/si_action_image_camera.png", true);
            LoadImageNameResource(AppResources, "AttachmentDialog.DialogIcon2", path + "Toolbar/si_photo_galerie_grey_24px.png", true);
            LoadImageNameResource(AppResources, "AttachmentDialog.DialogIcon3", path + "Toolbar/si_video_grey_24px.png", true);
            LoadImageNameResource(AppResources, "AttachmentDialog.DialogIcon4", path + "Toolbar/si_video_galerie_grey_24px.png", true);
            // The last dialog icon reuses the same delete image as "Icon.Delete".
            LoadImageNameResource(AppResources, "AttachmentDialog.DialogIcon5", path + "Toolbar/delete_48.png", true);

        }

        #endregion

        #region Fonts

        /// <summary>
        /// Font size is stored as a float, and the font family names depend on the platform: iOS
        /// gets system font names, Android gets font file names. On any other platform the two font
        /// keys are never added, so lookups through GetDeviceText return the key string itself.
        /// AddAppResource keeps the first value, so calling this twice leaves the earlier entries
        /// in place.
        /// </summary>
        private static void AddFontResources()
        {
            AddAppResource("FontSize", 16.0f);

            // Device.RuntimePlatform is compared against the Device.iOS and Device.Android
            // constants in the switch; unmatched platforms fall through without a default branch.
            string platform = Device.RuntimePlatform;

            switch (platform)
            {
                case Device.iOS:
                    AddAppResource("CompanyFont - MD", "Helvetica");
                    AddAppResource("CompanyFont - LT", "Helvetica-Light");
                    break;
                case Device.Android:
                    AddAppResource("CompanyFont - MD", "HelveticaNeueLTW1G-Md.otf");
                    AddAppResource("CompanyFont - LT", "HelveticaNeueLTW1G-Lt.otf");
                    break;
            }
        }

        #endregion
        #region Colors

        /// <summary>
        /// Registers named colors parsed from hex strings with Color.FromHex; through
        /// AddAppResource a key that already exists keeps its first value, so none of these replace
        /// colors added earlier under the same name.
        /// </summary>
        private static void AddColorResources()
        {
            AddAppResource("ZENVARELWhite", Color.FromHex("#FFFFFF"));
            AddAppResource("ZENVARELBlue", Color.FromHex("#004588"));
            AddAppResource("ZENVARELGreen", Color.FromHex("#9FCF36"));
            AddAppResource("ZENVARELGrey", Color.FromHex("#FBFBFB"));
            AddAppResource("ZENVARELLightGrey", Color.FromHex("#F9F9F9"));
            AddAppResource("ZENVARELGrey80", Color.FromHex("#575758"));
            AddAppResource("ZENVARELGrey47", Color.FromHex("#787878"));
            AddAppResource("ZENVARELGrey20", Color.FromHex("#D9DADB"));
            AddAppResource("ZENVARELBlack", Color.FromHex("#000000"));
            AddAppResource("ZENVARELCyan", Color.FromHex("#009EE0"));
            AddAppResource("ZENVARELMagenta", Color.FromHex("#E2007A"));
            AddAppResource("ZENVARELYellow", Color.FromHex("#FFED00"));
            AddAppResource("ZENVARELMedical", Color.FromHex("#34798A"));
            AddAppResource("ZENVARELGold", Color.FromHex("#9E9C02"));
            AddAppResource("ZENVARELLightRed", Color.FromHex("#E57373"));
            AddAppResource("ZENVARELRed", Color.FromHex("#ff0000"));
            AddAppResource("ZENVARELLightOrange", Color.FromHex("#FFAB91"));
            AddAppResource("ZENVARELGreyB2", Color.FromHex("#b2b2b2"));
            AddAppResource("PrimaryGreen", Color.FromHex("#9FCF36"));
            AddAppResource("PrimaryDarkGreen", Color.FromHex("#84BA0E"));
            AddAppResource("PrimaryGray", Color.FromHex("#BFBFBF"));
            AddAppResource("PrimaryDarkGrey", Color.FromHex("#737373"));
            AddAppResource("TorleLixRed", Color.FromHex("#E51C23"));
            AddAppResource("TorleLixOrange", Color.FromHex("#FFC107"));
            AddAppResource("TorleLixBlue", Color.FromHex("#57A5F5"));
            // Uses the built-in transparent color instead of a hex string.
            AddAppResource("Transparent", Color.Transparent);
            AddAppResource("ZENVARELHighLight", Color.FromHex("#96C03A"));
            AddAppResource("ZENVARELLightGreen", Color.FromHex("#E1F1DE"));
            AddAppResource("ZENVARELForeground", Color.FromHex("#000000"));
            AddAppResource("ZENVARELBackground", Color.FromHex("#f7f7f7"));
            AddAppResource("IndicatorBorder", Color.FromHex("#96C03A"));
            AddAppResource("IndicatorOutline", Color.FromHex("#58585A"));
            AddAppResource("IndicatorForeground", Color.FromHex("#009EE0"));
            AddAppResource("IndicatorBackground", Color.FromHex("#FFFFFF"));
            AddAppResource("LayoutBackground", Color.FromHex("#FFFFFF"));
            AddAppResource("StateColor.Box", Color.FromHex("#D9DADB"));
            AddAppResource("StateColor.MachineDown", Color.FromHex("#F90606"));
            AddAppResource("StateColor.ImpairedProduction", Color.FromHex("#E4CF00"));
            AddAppResource("StateColor.StateNoImpaiment", Color.FromHex("#96C03A"));
            AddAppResource("StateColor.TestRequest", Color.FromHex("#58585A"));
            AddAppResource("StateColor.Unknown", Color.FromHex("#0C0B0B"));
            AddAppResource("BorderColor", Color.FromHex("#D0D0D0"));
            AddAppResource("ItemHighlighted", Color.FromHex("#96C03A"));
            AddAppResource("ItemUnhighlighted", Color.FromHex("#D9DADB"));
        }
        #endregion

        #region ResourceHelper Methods

        /// <summary>
        /// Add-only helper used for colors and fonts: an existing key is left untouched, in
        /// contrast to LoadTextResource with reload true, which replaces it.
        /// </summary>
        private static void AddAppResource(string key, object value)
        {
            if (!AppResources.ContainsKey(key))
            {
                AppResources.Add(key, value);
            }
        }

        /// <summary>
        /// Fills AppResources with one language column of ResourceData.TextData, using the same
        /// 1-based column choice and fallback to column 1 as the public overload. Texts are written
        /// with reload true, so a second call with another language replaces earlier translations
        /// key by key; afterwards the display names of all languages are added.
        /// </summary>
        private static void GetResources(ResourceDictionary dictionary, string language)
        {
            int lang = 0;
            bool getResource = false;

            foreach (string lan in ResourceData.Languages)
            {
                lang++;
                if (lan.ToLower() == language.ToLower())
                {
                    getResource = true;
                    break;
                }
            }

            if (!getResource)
            {
                lang = 1;
            }

            string[] data = ResourceData.TextData.Split(Environment.NewLine, StringSplitOptions.None);
            foreach (string d in data)
            {
                string[] item = d.Split("|".ToCharArray());
                string value = string.IsNullOrEmpty(item[lang]) ? item[0] : item[lang];
                // The default dontSplit of true keeps texts whole; only image paths get trimmed on
                // Android.
                LoadTextResource(dictionary, item[0], value, true);
            }

            // Runs after the text rows, so a "Language.xx" key taken from LanguageNames overwrites
            // a row in TextData that uses the same key.
            GetResourcesGlobal(dictionary);
        }

        /// <summary>
        /// Passes dontSplit as false, which is what turns on the Android-only reduction of the path
        /// to its file name.
        /// </summary>
        private static void LoadImageNameResource(ResourceDictionary dictionary, string key, string res, bool reload)
        {
            LoadTextResource(dictionary, key, res, reload, false);
        }

        /// <summary>
        /// Writes a value under a key: a new key is always added, an existing one is replaced only
        /// when reload is true. When dontSplit is false and the app runs on Android, the value is
        /// first cut to its last path segment and passed through ReplaceWithRegEx with "-" and "_",
        /// so image paths match Android's flat resource naming.
        /// </summary>
        private static void LoadTextResource(ResourceDictionary dictionary, string key, string res, bool reload, bool dontSplit = true)
        {
            if (Device.RuntimePlatform == Device.Android && !dontSplit)
            {
                // Empty segments are dropped, so repeated or trailing slashes don't yield an empty
                // name. Example: "Assets/Splash/alarm.png" splits into
                // ["Assets","Splash","alarm.png"] and keeps "alarm.png".
                string[] resPath = res.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                res = resPath[resPath.Length - 1];
                res = res.ReplaceWithRegEx("-", "_");
            }
            // ContainsKey comes first because ResourceDictionary.Add throws when the key already
            // exists.
            if (dictionary.ContainsKey(key))
            {
                if (reload)
                {
                    dictionary[key] = res;
                }
            }
            else
            {
                dictionary.Add(key, res);
            }
        }

        /// <summary>
        /// Adds one entry per supported language, keyed "Language." plus the lowercased code and
        /// holding the name at the same index in LanguageNames. The two arrays are read in
        /// parallel, so LanguageNames needs at least as many entries as Languages. Example: code
        /// "DE" at index 0 becomes key "Language.de" with LanguageNames[0] as its value.
        /// </summary>
        private static void GetResourcesGlobal(ResourceDictionary dictionary)
        {
            for (int l = 0; l < ResourceData.Languages.Length; l++)
            {
                string lang = ResourceData.Languages[l];
                string name = ResourceData.LanguageNames[l];
                // reload true keeps these names current when the language set or names change
                // between loads.
                LoadTextResource(dictionary, "Language." + lang.ToLower(), name, true);
            }
        }

        #endregion
    }
}
