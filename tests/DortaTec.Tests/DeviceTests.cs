using System.Linq;
using DortaTec.ViewModels;
using DortaTec.Views;
using EvdaVex.TorleLixBase;
using Xamarin.Forms;
using Xunit;

namespace DortaTec.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void TheOverviewGroupsTheBoxesWithTheirMachinesAndItsFiltersTakeEffect()
        {
            string overview = Phone.LogIn();
            Assert.True(overview.Contains("Beispiel AG · ANTBOX-2002 · Offline"), overview);
            Assert.Contains("Press A · VICTORY 200/80 · 203456 · [", overview);
            Assert.Contains("Press C · E-MAC 100 · 310001", overview);

            try
            {
                Phone.Run(() =>
                {
                    Settings.Instance.SetValue("Filter.IsFilterOnlineBox", true);
                    Settings.Instance.SetValue("Filter.ShowOffline", false);
                });
                string filtered = Phone.Do("refresh " + Phone.Find("list:"), 2);

                Assert.DoesNotContain("ANTBOX-2002", filtered);
                Assert.Contains("Press B", filtered);
            }
            finally
            {
                Phone.Run(() =>
                {
                    Settings.Instance.SetValue("Filter.IsFilterOnlineBox", false);
                    Settings.Instance.SetValue("Filter.ShowOffline", true);
                });
            }
        }

        [Fact]
        public void AMachineTapOpensItsPagesAndTheBadgeOffersItsSubDevices()
        {
            Phone.LogIn();

            Phone.Do("tap " + Phone.Find("Press B"));
            Assert.Contains("203457", Phone.WaitFor("Cycle time"));

            Phone.Do("back", 1);
            Phone.Do("tap " + Phone.Find("]1 ·"));
            Phone.Do("tap " + Phone.Find("viper 20"));
            string robot = Phone.WaitFor("203456-R1");
            Assert.Contains("== Robot ==", robot);
        }

        [Fact]
        public void TheDeviceStateShowsProductionAndItsButtonsSwitchPages()
        {
            Phone.LogIn();
            Phone.Do("tap " + Phone.Find("Press B"));

            string state = Phone.WaitFor("Cycle time");
            Assert.Contains("Standstill since", state);
            Assert.Contains("788", state);
            Assert.Contains("Good parts", state);
            Assert.Contains("45.5 s", state);
            Phone.Run(() =>
            {
                var model = (DevicePageViewModel)((CarouselPage)((NavigationPage)((TorleLix)Application.Current.MainPage).Detail).CurrentPage).CurrentPage.BindingContext;
                int open = System.Text.Json.Nodes.JsonNode.Parse(Phone.Backend.Dump())["facilities"][0]["machineList"][1]["requests"].AsArray().Count(r => !((bool?)r["finished"] ?? false));
                Assert.Equal(open, model.RequestCounter);
                Assert.Equal(0, model.AlarmCounter);
            });

            Assert.Contains("(slide 2 of 3)", Phone.Do("tap " + Phone.Find("(Alarms)")));
            Phone.Do("swipe right");
            Assert.Contains("(slide 3 of 3)", Phone.Do("tap " + Phone.Find("(Requests)")));
        }

        [Fact]
        public void EachDeviceShowsItsOwnAlarms()
        {
            Phone.LogIn();
            Phone.Run(() =>
            {
                var overview = (OverviewPage)((NavigationPage)((TorleLix)Application.Current.MainPage).Detail).CurrentPage;
                var machines = ((OverviewViewModelCollection)overview.BindingContext).DataStore.Cast<System.Linq.IGrouping<OverviewViewModel, OverviewViewModel>>().SelectMany(g => g).ToList();
                Assert.Equal(1, machines.Single(m => m.Line1 == "Press A").AlarmCounter);
                Assert.Equal(0, machines.Single(m => m.Line1 == "Press B").AlarmCounter);
            });

            Phone.Do("tap " + Phone.Find("Press A"));
            Phone.WaitFor("Cycle time");
            string alarms = Phone.Do("swipe left", 2);
            Assert.Contains("Oil temperature too high", alarms);
            Assert.DoesNotContain("Gripper vacuum missing", alarms);

            Phone.Do("back", 1);
            Phone.Do("tap " + Phone.Find("Press B"));
            Phone.WaitFor("Cycle time");
            Assert.Contains("No entries", Phone.Do("swipe left", 2));
        }

        [Fact]
        public void TheRequestTabShowsWhatTheServerJustReturned()
        {
            Phone.LogIn();
            Phone.Do("tap " + Phone.Find("Press B"));
            Phone.WaitFor("Cycle time");
            string session = null;
            Phone.Run(() => session = Settings.Instance.GetString("Session.Data"));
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

            Phone.Do("swipe left");
            string requests = Phone.Do("swipe left", 2);

            Assert.Contains("Olga Neu", requests);
            Assert.Contains("Max Mustermann", requests);
        }
    }
}
