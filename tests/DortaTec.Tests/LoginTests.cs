using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DortaTec.GlobalResources;
using DortaTec.Views;
using EvdaVex.TorleLixBase;
using Xamarin.Forms;
using Xunit;

namespace DortaTec.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginOpensTheMenuWithTheOverviewAndTheHeaderNamesUserServerLanguageAndVersion()
        {
            Phone.LogIn();

            Phone.Run(() => Assert.IsType<TorleLix>(Application.Current.MainPage));
            string menu = Phone.Do("menu");
            Assert.Contains("User: anna", menu);
            Assert.Contains("Server: localhost:5443", menu);
            Assert.Contains("Language: en", menu);
            Assert.Contains("Version: 4.0.3.005", menu);
        }

        [Fact]
        public void AWrongPasswordShowsTheFailureWithTheServerAndStaysOnTheLoginPage()
        {
            Phone.Launch();
            Phone.Do("tap " + Phone.Find("(Login)"));
            Phone.Do("type 1 anna");
            Phone.Do("type 2 wrong");
            Phone.Do("tap " + Phone.Find("(Login)"));

            string screen = Phone.WaitFor("Login failed");
            Assert.Contains("'localhost:5443'", screen);
            Assert.Contains("entry: anna", screen);
        }

        [Fact]
        public void ChoosingGermanTranslatesThePagesAndLogsInInGerman()
        {
            Phone.Launch();
            Phone.Do("tap " + Phone.Find("(Login)"));

            string german = Phone.Do("pick " + Phone.Find("picker:") + " 1");
            Assert.Contains("(Abbrechen)", german);
            Assert.Contains("picker: Deutsch of English, Deutsch", german);

            Phone.Do("type 1 anna");
            Phone.Do("type 2 Anna-2026");
            Phone.Do("tap " + Phone.Find("(Anmelden)"));
            Phone.WaitFor("KBOX-1001");
            Assert.Contains("Sprache: de", Phone.Do("menu"));
            Phone.Run(() =>
            {
                Settings.Instance.SetValue("Current.Language", "en");
                Translator.Instance.CreateCulture(true);
            });
        }

        [Fact]
        public void TheServiceLoginOpensTheMenuInAdministrationModeWithoutTheServer()
        {
            Phone.Launch();
            Phone.Do("tap " + Phone.Find("(Login)"));
            var now = DateTime.UtcNow;
            string password = now.Day.ToString("00", CultureInfo.InvariantCulture) + (now.Day + now.Month + now.Year) + now.Month.ToString("00", CultureInfo.InvariantCulture);
            Phone.Do("type 1 Administrator");
            Phone.Do("type 2 " + password);
            Phone.Do("tap " + Phone.Find("(Login)"));

            Phone.WaitFor("<Refresh>");
            Assert.Contains("Logout", Phone.Do("menu"));
            Phone.Run(() =>
            {
                Assert.True(App.IsAdministration);
                Assert.IsType<TorleLix>(Application.Current.MainPage);
                Assert.Equal(string.Empty, Settings.Instance.GetString("Session.Data"));
            });
        }

        [Fact]
        public void AnEndedSessionIsRenewedWithTheStoredUserAndTheReadIsRepeated()
        {
            Phone.LogIn();
            string before = null;
            Phone.Run(() => before = Settings.Instance.GetString("Session.Data"));

            Phone.Backend.EndSessions();
            string screen = Phone.Do("tap " + Phone.Find("<Refresh>"), 3);

            Assert.Contains("Press A", screen);
            Phone.Run(() => Assert.NotEqual(before, Settings.Instance.GetString("Session.Data")));
        }

        [Fact]
        public void TheSideMenuOpensItsPagesAndHighlightsTheChosenEntry()
        {
            Phone.LogIn();

            foreach (var (entry, title) in new[] { ("Requests", "== Requests =="), ("Profile", "== Profile =="), ("Overview", "KBOX-1001") })
            {
                Phone.Do("menu");
                Phone.Do("select " + Phone.Find(entry + " ·"), 1);
                Assert.Contains(title, Phone.Screen());
            }
            Phone.Run(() =>
            {
                var menu = ((TorleLix)Application.Current.MainPage).MasterPage.ListView.ItemsSource.Cast<DortaTec.ViewModels.MenuItem>().ToList();
                Assert.Equal((Color)ResourceContainer.AppResources["ZENVARELGrey20"], menu[0].LineBackgroundColor);
                Assert.Equal((Color)ResourceContainer.AppResources["ZENVARELGreen"], menu[1].LineBackgroundColor);
            });
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheCarouselTurnsAgain()
        {
            Phone.LogIn();
            string session = null;
            Phone.Run(() => session = Settings.Instance.GetString("Session.Data"));

            Phone.Do("menu");
            Phone.Do("select " + Phone.Find("Logout ·"), 1);

            Assert.Contains("(slide", Phone.Screen());
            Assert.True(MainPage.TimerEnabled);
            Phone.Run(() => Assert.False(Settings.Instance.GetBoolean("Server.AutoLogOn")));
            Assert.Equal("{\"status\":3}", Phone.Backend.Handle("facilities", name => name == "session" ? session : null));
        }

        /// <summary>Logs in with "stay logged in" on, on a phone of its own, and gives its data folder.</summary>
        private static string LogInStayingLoggedIn()
        {
            using var phone = new PhoneProcess();
            foreach (string command in new[] { "tap 1", "type 1 anna", "type 2 Anna-2026", "toggle 3", "tap 6", "wait 3" })
            {
                phone.Do(command, 0);
            }
            return phone.DataFolder;
        }

        [Fact]
        public void StayLoggedInPrefillsThePasswordAndOpensTheLoginAtTheNextStart()
        {
            using var restart = new PhoneProcess(LogInStayingLoggedIn(), true);

            string first = restart.Do("show", 0);
            Assert.Contains("entry: anna", first);
            Assert.Contains("entry: *********", first);
            Assert.Contains("switch: on", first);
        }

        [Fact]
        public void StartedFromPushDataTheAppLogsInByItselfAndOpensTheMenu()
        {
            using var opened = new PhoneProcess(LogInStayingLoggedIn(), true, "loc-key=Alarm", "machinename=Press A");

            opened.Do("wait 4", 0);
            Assert.Contains("Musterkunde GmbH · KBOX-1001 · Online", opened.Do("show", 0));
        }
    }
}
