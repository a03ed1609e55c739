/*
 * Tests push registration and notifications. The phone's stored token must appear in the backend's
 * registrations, pushed data must print as notifications with localized titles, and opening a
 * notification must start the app or log in. Pushes are sent with the phone's push command as
 * key=value pairs separated by semicolons.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace DortaTec.Tests
{
    public class PushTests
    {
        [Fact]
        public void TheTokenIsRegisteredAndAPushBecomesANotificationWithItsLocalizedTitle()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();

            string token = File.ReadAllText(Path.Combine(phone.DataFolder, "firebase.token")).Trim();
            Assert.Contains("Successful registration of ID", phone.Log);
            // Single fails if the token is registered twice or not at all.
            var registration = JsonNode.Parse(Phone.Backend.Dump())["registrations"].AsArray().Single(r => (string)r["regid"] == token);
            Assert.Equal("gcm", (string)registration["platform"]);
            Assert.Equal("anna", (string)registration["user"]);

            phone.Do("push loc-key=StandStill;machinename=Press B;machinetype=DUO 5000;timestamp=10.06.2024 08:00", 1);
            phone.Do("push loc-key=Unheard;machinename=Press A", 1);
            phone.Do("push message=Maintenance on Monday", 1);
            phone.Do("notifications", 0);

            // A known loc-key gets its localized title, with machine, type and time joined by '|';
            // an unknown key is printed as it stands, and a message without a loc-key gets the
            // INFORMATION title.
            Assert.Contains("(1) Machine standstill: Machine: Press B | Type: DUO 5000 | Time: 10.06.2024 08:00", phone.Printed);
            Assert.Contains("(2) Unheard: Machine: Press A", phone.Printed);
            Assert.Contains("(3) INFORMATION: Maintenance on Monday", phone.Printed);
        }

        [Fact]
        public void OpeningAnInformationNotificationStartsTheApp()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            phone.Do("push message=Maintenance on Monday", 1);

            phone.Do("open 1");

            phone.WaitFor("(slide");
        }

        [Fact]
        public void OpeningAMachineNotificationLogsInByItselfAndOpensTheMenu()
        {
            using var phone = new PhoneProcess();
            phone.Do("tap", "(Login)");
            phone.Do("type 1 anna", 0);
            phone.Do("type 2 Anna-2026", 0);
            // Turning on 'stay logged in' stores the login, which opening the machine notification
            // later uses to log in by itself.
            phone.Do("toggle " + phone.Find("switch:"), 0);
            phone.Tap("(Login)", "KBOX-1001");
            string session = phone.Stored("Session.Data");
            phone.Do("push loc-key=Alarm;machinename=Press A;machinetype=VICTORY 200/80;timestamp=now", 1);

            phone.Do("open 1", 0);

            phone.WaitForStored("Session.Data", session);
            phone.WaitFor("KBOX-1001");
            Assert.Contains("User: anna", phone.Do("menu"));
        }
    }
}
