/*
 * Tests launch the app through Phone, then read its screen text, tap by the numbers shown on
 * screen, and check app objects inside Phone.Run. The static Slide helper turns screen text into
 * the current slide number, so a test can wait for the one after it. Tests that change def.txt or
 * the night mode flag put them back in finally, so later launches start from the usual state.
 */
using System.Linq;
using DortaTec.GlobalResources;
using DortaTec.Views;
using EvdaVex.TorleLixBase;
using Xamarin.Forms;
using Xunit;

namespace DortaTec.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheCarouselWithItsFourSlidesAndGrantsThePermissions()
        {
            Phone.Launch();

            Assert.Contains("of 4)", Phone.Screen());
            Phone.Run(() =>
            {
                var carousel = Assert.IsType<MainPage>(Application.Current.MainPage);
                Assert.Equal(new[] { "Production", "Machine state", "Service", "Alarms" }, carousel.Children.Select(p => p.Title));
            });
            Assert.Contains(Android.Manifest.Permission.Camera, Android.Stubs.Phone.GrantedPermissions);
            Assert.Contains("Camera", Android.Stubs.Phone.GrantedPermissions);
        }

        /// <summary>
        /// Reads the one digit out of "(slide n of 4)"; for example "(slide 3 of 4)" gives 3.
        /// </summary>
        internal static int Slide(string screen) => int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"\(slide (\d) of 4\)").Groups[1].Value);

        [Fact]
        public void TheCarouselTurnsToTheNextSlideAfterTenSeconds()
        {
            Phone.Launch();
            // The carousel is the app's one start page; the slide it shows now is the one it turns from.
            int before = Slide(Phone.Screen());

            // before % 4 + 1 wraps around, so slide 4 is followed by 1 and slide 2 by 3; 10.5 s
            // leaves half a second past the ten-second turn.
            Phone.WaitFor($"(slide {before % 4 + 1} of 4)", 10.5);
        }

        [Fact]
        public void DefTxtBesideTheProgramSetsTheServerAndTheTimeout()
        {
            Phone.Launch();

            Phone.Run(() =>
            {
                Assert.Equal("Server.Individual", Settings.Instance.GetString("Server.CurrentServer"));
                Assert.Equal("localhost:5443", Settings.Instance.GetString("Server.Individual"));
                Assert.Equal(20000, Settings.Instance.GetInteger("Server.Timeout"));
            });

            // Without a timeout entry the default of 40 s stays.
            string defTxt = System.IO.Path.Combine(System.AppContext.BaseDirectory, "def.txt");
            string lines = System.IO.File.ReadAllText(defTxt);
            try
            {
                // Only the timeout entry is cut out, so the relaunch still reads the server
                // entries from the same file.
                System.IO.File.WriteAllText(defTxt, lines.Replace("timeout=20000", string.Empty));
                Phone.Launch();
                Phone.Run(() => Assert.Equal(40000, Settings.Instance.GetInteger("Server.Timeout")));
            }
            finally
            {
                // Puts the file back so later launches again read timeout=20000.
                System.IO.File.WriteAllText(defTxt, lines);
            }
        }

        [Fact]
        public void LoginOpensFromASlideAndCancelGoesBackToTheTurningCarousel()
        {
            Phone.Launch();

            // Tapping 1 on the carousel opens login, whose screen lists "[1] entry:" and a Cancel
            // button.
            Phone.Do("tap 1");
            Assert.Contains("(Cancel)", Phone.WaitFor("[1] entry:"));

            // The log length before Cancel marks where the check below starts, so messages from
            // earlier in the run are ignored.
            int logged = Phone.Log.Length;
            Phone.Do("tap 5");
            int slide = Slide(Phone.WaitFor("(slide"));
            Assert.True(MainPage.TimerEnabled);
            // The carousel turns on with the timer it had, and no error is shown on the way back.
            Phone.WaitFor($"(slide {slide % 4 + 1} of 4)", 10.5);
            Assert.DoesNotContain("ObjectDisposedException", Phone.Log.Substring(logged));
        }

        [Fact]
        public void DarkModeGivesTheNextPagesTheDarkBackground()
        {
            Android.Stubs.Phone.NightMode = true;
            try
            {
                Phone.Launch();

                Phone.Run(() =>
                {
                    Assert.Equal(DortaTec.Interfaces.Theme.Dark, App.SelectedTheme);
                    Assert.Equal((Color)ResourceContainer.AppResources["ZENVARELGrey"], new OverviewPage().BackgroundColor);
                });
            }
            finally
            {
                // Reset so the launches in other tests are not in night mode.
                Android.Stubs.Phone.NightMode = false;
            }
        }
    }
}
