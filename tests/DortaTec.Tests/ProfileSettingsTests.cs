/*
 * Tests the profile page, the push categories and the administrator settings by driving
 * PhoneProcess instances and checking their screen text, their stored settings and the backend's
 * dump. Restarts reuse the first phone's data folder, so profile values and settings must survive
 * the first phone's end. OpenAdministratorSettings is shared with the login tests and leaves the
 * phone on the settings page in administration mode.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace DortaTec.Tests
{
    public class ProfileSettingsTests
    {
        /// <summary>Logs in with the service login and opens the settings page.</summary>
        internal static void OpenAdministratorSettings(PhoneProcess phone)
        {
            // The service password whose hash the phone's def.txt holds.
            phone.SendLogin("Administrator", "Service-2026");
            // The refresh button shows that the main page is open before the menu is used.
            phone.WaitFor("<Refresh>");
            phone.Do("menu");
            phone.Do("select", "Settings ·");
            // Only administration mode shows the Development row, so waiting for it confirms the
            // mode.
            phone.WaitFor("Development");
        }

        [Fact]
        public void TheProfileIsKeptAfterARestartAndFillsTheContactOfANewRequest()
        {
            string data;
            // The first phone is disposed at the end of this block, so the restart can find the
            // profile only in what was stored in the folder.
            using (var phone = new PhoneProcess())
            {
                data = phone.DataFolder;
                phone.LogIn();
                phone.Do("menu");
                phone.Do("select", "Profile ·");
                phone.WaitFor("== Profile ==");
                phone.Do("type 3 Jörg Müller", 0);
                phone.Do("type 4 +49 170 1", 0);
                // Unlike the two typings before it, the last one waits for the screen, so the
                // entries are done before the phone is disposed.
                phone.Do("type 5 joerg@example.com");
            }

            using (var restarted = new PhoneProcess(data, true))
            {
                restarted.LogIn();
                restarted.Do("menu");
                restarted.Do("select", "Profile ·");
                string profile = restarted.WaitFor("entry: Jörg Müller");
                Assert.Contains("entry: +49 170 1", profile);
                Assert.Contains("entry: joerg@example.com", profile);

                restarted.Do("menu");
                restarted.Do("select", "Overview ·");
                restarted.WaitFor("Press B");
                restarted.Tap("Press B", "Cycle time");
                restarted.Do("swipe left");
                restarted.Do("swipe left");
                restarted.WaitFor("<New request>");
                // The new-request form takes its contact name and phone number from the stored
                // profile.
                string form = restarted.Tap("<New request>", "editor: Jörg Müller");
                Assert.Contains("editor: +49 170 1", form);
            }
        }

        [Fact]
        public void TheProfilePhotoIsTakenRemovedAndTheProfileReset()
        {
            // The --picture option gives the phone a picture for its camera and gallery; Picture
            // writes a 1200 x 900 PNG to the temp folder.
            using var phone = new PhoneProcess("--picture", RequestTests.Picture());
            phone.LogIn();
            phone.Do("menu");
            phone.Do("select", "Profile ·");
            phone.WaitFor("== Profile ==");
            phone.Do("type 3 Jörg Müller");

            phone.Tap("(tap placeholder.png)", "Take photo");
            // A taken photo replaces the placeholder with a file named EC, digits, an underscore,
            // digits and .jpg.
            Assert.Matches(@"\(tap EC\d+_\d+\.jpg\)", phone.Tap("Take photo", "(tap EC"));
            phone.Tap("(tap EC", "Remove photo");
            phone.Tap("Remove photo", "(tap placeholder.png)");
            phone.Tap("(tap placeholder.png)", "Choose photo");
            // A gallery choice shows the picture file itself, recognised by its dortatec-picture-
            // prefix.
            phone.Tap("Choose photo", "(tap dortatec-picture-");

            phone.Tap("(tap dortatec-picture-", "Reset profile");
            string reset = phone.Tap("Reset profile", "(tap placeholder.png)");
            // Resetting the profile clears the typed name and brings back the placeholder picture.
            Assert.DoesNotContain("Jörg Müller", reset);
        }

        [Fact]
        public void ThePushCategoriesAreStoredAndSentForThisPhone()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            phone.Do("menu");
            phone.Do("select", "Settings ·");

            // After finds the switch printed after the named label; the two toggles switch on
            // service requests and alarms.
            phone.Do("toggle " + phone.After("Service requests"));
            phone.Do("toggle " + phone.After("Alarms"), 2);

            // The token that the phone stored identifies its registration on the backend.
            string token = File.ReadAllText(Path.Combine(phone.DataFolder, "firebase.token")).Trim();
            var registration = JsonNode.Parse(Phone.Backend.Dump())["registrations"].AsArray().Single(r => (string)r["regid"] == token);
            Assert.True((bool)registration["sr"]);
            // Breakdown was not toggled, so its flag is expected off while the two toggled
            // categories are on.
            Assert.False((bool)registration["breakdown"]);
            Assert.True((bool)registration["alarms"]);
            Assert.Equal("True", phone.Stored("Push.ServiceRequest"), StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void TheAdministratorChoosesTheServerAndTheFilters()
        {
            using var phone = new PhoneProcess();
            OpenAdministratorSettings(phone);

            // Split and SkipWhile pick the line right after the Development label, where that
            // row's switch is printed as on.
            Assert.Contains("switch: on", phone.Do("toggle " + phone.After("Development"), 1).Split('\n').SkipWhile(l => !l.Contains("Development")).ElementAt(1));
            Assert.Equal("Server.Develop", phone.Stored("Server.CurrentServer"));
            phone.Do("toggle " + phone.After("Production"), 1);
            Assert.Equal("Server.Productive", phone.Stored("Server.CurrentServer"));

            // Both filters are changed; after logout and a restart, the overview leaves out the
            // offline box ANTBOX-2002 but still shows Press B.
            phone.Do("toggle " + phone.After("Hide offline boxes"), 1);
            phone.Do("toggle " + phone.After("Show offline machines"), 1);
            phone.Do("menu");
            phone.Do("select", "Logout ·", 2);

            using var restarted = new PhoneProcess(phone.DataFolder, true);
            string overview = restarted.LogIn();
            Assert.DoesNotContain("ANTBOX-2002", overview);
            Assert.Contains("Press B", overview);
        }

        [Fact]
        public void WithoutTheSslCheckTheAppTalksToAServerItDoesNotTrust()
        {
            // Started with false on a new folder, the phone fails to log in, which shows that the
            // SSL check refuses this server.
            using (var untrusted = new PhoneProcess(null, false))
            {
                untrusted.SendLogin("anna", "Anna-2026");
                untrusted.WaitFor("Login failed");
            }

            using var phone = new PhoneProcess();
            OpenAdministratorSettings(phone);
            phone.Do("toggle " + phone.After("No SSL check"), 1);
            Assert.Equal("True", phone.Stored("Filter.SSLNotActive"), StringComparer.OrdinalIgnoreCase);
            phone.Do("menu");
            phone.Do("select", "Logout ·", 2);

            // The same false start logs in once the stored Filter.SSLNotActive is true.
            using var withoutCheck = new PhoneProcess(phone.DataFolder, false);
            Assert.Contains("KBOX-1001", withoutCheck.LogIn());
        }
    }
}
