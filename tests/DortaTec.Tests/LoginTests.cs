/*
 * Tests login, logout, the side menu and the starts that use stored or pushed data. The tests
 * drive PhoneProcess instances and read the text they print, the settings they store and the
 * backend's state. Some tests start a second PhoneProcess on the data folder of a first one, so
 * that what was stored has to last through a restart; LogInStayingLoggedIn prepares such a folder.
 * The side-menu test runs in the test process instead, because the colours it checks are not
 * printed.
 */
using System;
using System.Linq;
using DortaTec.GlobalResources;
using DortaTec.Views;
using Xamarin.Forms;
using Xunit;

namespace DortaTec.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginOpensTheMenuWithTheOverviewAndTheHeaderNamesUserServerLanguageAndVersion()
        {
            using var phone = new PhoneProcess();
            Assert.Contains("== Overview ==", phone.LogIn());

            string menu = phone.Do("menu");
            Assert.Contains("== Menu ==", menu);
            Assert.Contains("User: anna", menu);
            Assert.Contains("Server: localhost:5443", menu);
            Assert.Contains("Language: en", menu);
            Assert.Contains("Version: 4.0.3.005", menu);
            // A request that succeeds shows no failure.
            Assert.DoesNotContain("EXCEPTION:", phone.Log);
        }

        [Fact]
        public void AWrongPasswordShowsTheFailureWithTheServerAndStaysOnTheLoginPage()
        {
            using var phone = new PhoneProcess();
            phone.SendLogin("anna", "wrong");

            // A refused login shows a dialog that names the server, and the user name is still in
            // its entry.
            string screen = phone.WaitFor("Login failed");
            Assert.Contains("'localhost:5443'", screen);
            Assert.Contains("entry: anna", screen);
        }

        [Fact]
        public void ChoosingGermanTranslatesThePagesAndLogsInInGerman()
        {
            using var phone = new PhoneProcess();
            phone.Do("tap", "(Login)");

            // Entry 1 of the language picker is chosen; the German cancel caption then shows that
            // the page was drawn again in German.
            phone.Do("pick " + phone.Find("picker:") + " 1");
            Assert.Contains("picker: Deutsch of English, Deutsch", phone.WaitFor("(Abbrechen)"));

            // The last argument of Do is the wait in seconds, as SendFinish's use of it shows; 0
            // sends the next typing without waiting for the screen.
            phone.Do("type 1 anna", 0);
            phone.Do("type 2 Anna-2026", 0);
            phone.Tap("(Anmelden)", "KBOX-1001");
            Assert.Contains("Sprache: de", phone.Do("menu"));
        }

        [Fact]
        public void TheServiceLoginOpensTheMenuInAdministrationModeWithoutTheServer()
        {
            using var phone = new PhoneProcess();
            // A password made from the date opens no service login: the server refuses it.
            var now = DateTime.UtcNow;
            // The password is the two-digit day, then the sum of day, month and year, then the
            // two-digit month, all taken in UTC.
            phone.SendLogin("Administrator", now.Day.ToString("00") + (now.Day + now.Month + now.Year) + now.Month.ToString("00"));
            phone.WaitFor("Login failed");
            // The failure dialog is closed before the service login with the password from def.txt
            // is tried.
            phone.Do("tap", "(Cancel)", 1);
            ProfileSettingsTests.OpenAdministratorSettings(phone);

            // Only the administration mode shows the server rows of the settings.
            Assert.Contains("Development", phone.Screen);
            Assert.Contains("Logout", phone.Do("menu"));
            // The service login never reaches the server, so no session is stored.
            Assert.Equal(string.Empty, phone.Stored("Session.Data"));
        }

        [Fact]
        public void AnEndedSessionIsRenewedWithTheStoredUserAndTheReadIsRepeated()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            string before = phone.Stored("Session.Data");

            // EndSessions makes the backend forget every session, so the refresh meets an ended
            // session and the app has to log in again with its stored user.
            Phone.Backend.EndSessions();
            phone.Do("tap", "<Refresh>");

            // The old session is passed in because the renewal has to replace it with a new one.
            phone.WaitForStored("Session.Data", before);
            phone.WaitFor("Press A");
        }

        [Fact]
        public void TheSideMenuOpensItsPagesAndHighlightsTheChosenEntry()
        {
            // In the test process, as the highlight is a colour that the phone's screen does not print.
            Phone.LogIn();

            // Each tuple gives a menu entry, the page title to expect and a text that shows once
            // the page has loaded; for the profile page the title itself serves as that text.
            foreach (var (entry, title, loaded) in new[] { ("Requests", "== Requests ==", "Press E"), ("Profile", "== Profile ==", "== Profile =="), ("Overview", "== Overview ==", "KBOX-1001") })
            {
                Phone.Do("menu");
                Phone.Do("select " + Phone.Find(entry + " ·"));
                Assert.Contains(title, Phone.WaitFor(loaded));
            }
            Phone.Run(() =>
            {
                var menu = ((TorleLix)Application.Current.MainPage).MasterPage.ListView.ItemsSource.Cast<DortaTec.ViewModels.MenuItem>().ToList();
                // Overview was chosen last; the first row must keep the grey background and the
                // second must have the green highlight.
                Assert.Equal((Color)ResourceContainer.AppResources["ZENVARELGrey20"], menu[0].LineBackgroundColor);
                Assert.Equal((Color)ResourceContainer.AppResources["ZENVARELGreen"], menu[1].LineBackgroundColor);
            });
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheCarouselTurnsAgain()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            string session = phone.Stored("Session.Data");
            Assert.False(string.IsNullOrEmpty(session));

            phone.Do("menu");
            phone.Do("select", "Logout ·");

            // Slide reads the carousel's current number from the screen; slide % 4 + 1 is the next
            // of four and wraps around, so slide 4 gives 4 % 4 + 1 = 1.
            int slide = StartTests.Slide(phone.WaitFor("(slide"));
            // Waiting up to 10.5 s for the next slide shows that the carousel turns by itself.
            phone.WaitFor($"(slide {slide % 4 + 1} of 4)", 10.5);
            Assert.Equal("false", phone.Stored("Server.AutoLogOn"), StringComparer.OrdinalIgnoreCase);
            // Status 3 for the old session shows that logout ended the session on the server as
            // well.
            Assert.Equal("{\"status\":3}", Phone.Backend.Handle("facilities", name => name == "session" ? session : null));
        }

        /// <summary>Logs in with "stay logged in" on, on a phone of its own, and gives its data folder.</summary>
        private static string LogInStayingLoggedIn()
        {
            using var phone = new PhoneProcess();
            // These numbered commands log in with the 'stay logged in' switch (toggle 3) turned
            // on; a wait of 0 sends them one after another.
            foreach (string command in new[] { "tap 1", "type 1 anna", "type 2 Anna-2026", "toggle 3", "tap 6" })
            {
                phone.Do(command, 0);
            }
            phone.WaitFor("KBOX-1001");
            // The using disposes the phone as the method returns, so the caller gets the folder of
            // a stopped phone together with everything it stored.
            return phone.DataFolder;
        }

        [Fact]
        public void StayLoggedInPrefillsThePasswordAndOpensTheLoginAtTheNextStart()
        {
            using var restart = new PhoneProcess(LogInStayingLoggedIn(), true);

            // The password entry prints asterisks, so a prefilled password shows as masked text.
            string first = restart.WaitFor("entry: *********");
            Assert.Contains("entry: anna", first);
            Assert.Contains("switch: on", first);
        }

        [Fact]
        public void StartedFromPushDataTheAppLogsInByItselfAndOpensTheMenu()
        {
            // The extra arguments give the start push data that names an alarm for Press A.
            using var opened = new PhoneProcess(LogInStayingLoggedIn(), true, "loc-key=Alarm", "machinename=Press A");

            opened.WaitFor("Musterkunde GmbH · KBOX-1001 · Online");
        }
    }
}
