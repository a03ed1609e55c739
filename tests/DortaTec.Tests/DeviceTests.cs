/*
 * Tests the machine overview and the device pages by driving a phone process with text commands
 * and matching the text it prints for its screen. Each test logs in on its own PhoneProcess, taps
 * or swipes, and waits for a piece of text before it checks the screen that WaitFor or Tap
 * returns. Where the screen does not print a value, such as which machine is selected, the test
 * logs in with Phone.LogIn and reads the app's data model in the test process. Expected counts
 * come from the backend's JSON dump, so they follow whatever requests the backend holds at that
 * moment.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace DortaTec.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void TheOverviewGroupsTheBoxesWithTheirMachines()
        {
            using var phone = new PhoneProcess();
            string overview = phone.LogIn();

            // Assert.True is given the screen as its message, so a failure prints the whole
            // overview; the box line joins customer, box name and state with middle dots.
            Assert.True(overview.Contains("Beispiel AG · ANTBOX-2002 · Offline"), overview);
            // The open bracket begins the machine's sub-device badge, which the next test taps by
            // its ']1 ·' ending.
            Assert.Contains("Press A · VICTORY 200/80 · 203456 · [", overview);
            Assert.Contains("Press C · E-MAC 100 · 310001", overview);
        }

        [Fact]
        public void AMachineTapOpensItsPagesAndTheBadgeOffersItsSubDevices()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();

            Assert.Contains("203457", phone.Tap("Press B", "Cycle time"));

            phone.Do("back");
            // Waiting for the badge makes sure the overview is drawn again before the tap, so the
            // tap does not go to the device page still shown.
            phone.WaitFor("]1 ·");
            phone.Tap("]1 ·", "viper 20");
            Assert.Contains("== Robot ==", phone.Tap("viper 20", "203456-R1"));
        }

        [Fact]
        public void TheDeviceStateShowsProductionAndItsButtonsSwitchPages()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            phone.Do("tap", "Press B");

            // The production values come with the device read, after the page's labels.
            string state = phone.WaitFor("788");
            Assert.Contains("Standstill since", state);
            Assert.Contains("Good parts", state);
            Assert.Contains("Cycle time", state);
            Assert.Contains("45.5 s", state);
            // The buttons give the counts, or that there is none.
            int open = JsonNode.Parse(Phone.Backend.Dump())["facilities"][0]["machineList"][1]["requests"].AsArray().Count(r => !((bool?)r["finished"] ?? false));
            Assert.Contains($"(Requests: {open})", state);
            Assert.Contains("(Alarms: No data found)", state);

            phone.Tap("(Alarms:", "(slide 2 of 3)");
            // Swiping right goes back from slide 2 to slide 1, where the Requests button is
            // tapped.
            phone.Do("swipe right");
            phone.Tap("(Requests:", "(slide 3 of 3)");
            // So do the captions above the pages.
            phone.Tap("State", "(slide 1 of 3)");
            phone.Tap("Requests", "(slide 3 of 3)");
        }

        [Fact]
        public void EachDeviceShowsItsOwnAlarms()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();

            // Press A's alarm button counts one alarm; the swipe left then moves from the state
            // slide to the alarm slide.
            phone.Tap("Press A", "(Alarms: 1)");
            phone.Do("swipe left");
            // The alarm page may list only this device's alarms, so another device's alarm text
            // must not appear on it.
            Assert.DoesNotContain("Gripper vacuum missing", phone.WaitFor("Oil temperature too high"));

            phone.Do("back");
            // Waiting for the box name makes sure the overview is back before Press B is tapped.
            phone.WaitFor("KBOX-1001");
            phone.Do("tap", "Press B");
            // The alarm count comes with the device read, as the production values do.
            Assert.Contains("(Alarms: No data found)", phone.WaitFor("788"));
            phone.Do("swipe left");
            // Press B has no alarms, so its alarm slide shows the text for an empty list.
            phone.WaitFor("No entries");
        }

        [Fact]
        public void ADeviceReadSelectsOnlyItsMachineAndPublishesItsRequests()
        {
            // In the test process, as the selection is not printed on the phone's screen.
            Phone.LogIn();
            var root = EvdaVex.GlobalValues.DataModel.FacilitiesRoot.Instance;
            var machines = root.Facilities.SelectMany(f => f.MachineList).ToList();

            // GetSelectedDevice takes a machine id and a box name and returns a task; Result
            // blocks until the device read ends, and that read also fills RequestsRoot with the
            // machine's requests.
            Assert.Equal("203457", root.GetSelectedDevice("203457", "KBOX-1001").Result.BaseID);
            Assert.Contains(EvdaVex.GlobalValues.DataModel.RequestsRoot.Instance.Requests, r => r.Id == "100001");

            // Selecting 203456 after 203457 must clear the first selection, so exactly one machine
            // is selected, and it must replace the published requests with 203456's, of which
            // there are none.
            root.GetSelectedDevice("203456", "KBOX-1001").Wait();
            Assert.Equal(new[] { "203456" }, machines.Where(m => m.IsSelected).Select(m => m.BaseID));
            Assert.Empty(EvdaVex.GlobalValues.DataModel.RequestsRoot.Instance.Requests);
        }

        [Fact]
        public void TheRequestTabShowsWhatTheServerJustReturned()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            phone.Tap("Press B", "Cycle time");
            // The phone's stored session lets the test create a request on the backend under the
            // app's own login.
            string session = phone.Stored("Session.Data");
            // Handle answers a named call as if the phone had sent it: the function gives each
            // parameter's value by its name and null for any other name.
            Phone.Backend.Handle("newrequest", name => name switch
            {
                "session" => session,
                "machine" => "203457",
                "requester_name" => "Olga Neu",
                "requester_telephone" => "123",
                "machine_state" => "3",
                "error_symptoms" => "Noise",
                _ => null,
            });

            phone.Do("swipe left");
            phone.Do("swipe left");

            // The request tab reads the requests again when it is shown, so the request just
            // created appears next to the one that was already there.
            Assert.Contains("Max Mustermann", phone.WaitFor("Olga Neu"));
        }
    }
}
