using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DortaTec.Tests
{
    /// <summary>
    /// The phone the tests run the app on, as the phone program (stubs/Device) runs it: the launcher
    /// activity started on the stand-in's main thread, its screen and a finger.
    /// </summary>
    public static class Phone
    {
        private static readonly object started = new object();
        private static readonly StringWriter log = new StringWriter();
        private static bool isStarted;
        private static readonly Device.Display display = new Device.Display();
        private static readonly Device.Finger finger = new Device.Finger(display);

        /// <summary>What the app wrote to its log (standard error) so far.</summary>
        public static string Log => log.ToString();

        /// <summary>The server stand-in the app talks to, started in the test process.</summary>
        public static Server.Backend Backend { get; private set; }

        public static void StartServer()
        {
            lock (started)
            {
                if (Backend == null)
                {
                    Backend = new Server.Backend(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), TimeSpan.FromHours(1));
                    Server.Program.Create(Backend, 5443).StartAsync().Wait();
                }
            }
        }

        /// <summary>Starts the app once for the tests that only need it running.</summary>
        public static void Start()
        {
            lock (started)
            {
                if (!isStarted)
                {
                    Launch();
                }
            }
        }

        /// <summary>Starts the app from its launcher activity, with a fresh install unless asked otherwise.</summary>
        public static void Launch(bool freshInstall = true, params KeyValuePair<string, string>[] extras)
        {
            lock (started)
            {
                StartServer();
                if (freshInstall)
                {
                    Android.Stubs.Phone.DataFolder = Path.Combine(Path.GetTempPath(), "dortatec-tests-" + Guid.NewGuid().ToString("N"));
                }
                if (MainThread.Thread == null)
                {
                    // As on the phone program, an exception on the main thread is reported, and the test that meets its effect fails.
                    MainThread.Crashed += e => Console.Error.WriteLine("[crash] " + e);
                    // The app's log (InfoBox writes to standard error) is kept to explain a failure.
                    Console.SetError(TextWriter.Synchronized(log));
                    MainThread.Start(CancellationToken.None);
                }
                // The earlier app of this test process finishes its running read first.
                for (var until = DateTime.Now.AddSeconds(20); App.Reload && DateTime.Now < until;)
                {
                    Thread.Sleep(100);
                }
                // A start on a phone is a new process: the settings singleton seeds the new app's properties
                // again, and the translator knows only the new app's pages.
                foreach (var singleton in new[] { typeof(EvdaVex.TorleLixBase.Settings), typeof(DortaTec.GlobalResources.Translator) })
                {
                    singleton.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                }
                MainThread.Invoke(() => Device.Launcher.Launch(extras));
                Device.Program.Wait(0.3);
                isStarted = true;
            }
        }

        public static void Run(Action action)
        {
            Start();
            MainThread.Invoke(action);
        }

        /// <summary>What the phone's screen shows now.</summary>
        public static string Screen()
        {
            string text = null;
            MainThread.Invoke(() => text = display.Draw());
            return text;
        }

        /// <summary>The number the screen gives the usable item nearest before the text, on the first line that holds it.</summary>
        public static int Find(string text)
        {
            foreach (string line in Screen().Split('\n'))
            {
                int at = line.IndexOf(text);
                int open = at < 0 ? -1 : line.LastIndexOf('[', at);
                if (open >= 0)
                {
                    return int.Parse(line.Substring(open + 1, line.IndexOf(']', open) - open - 1));
                }
            }
            throw new Xunit.Sdk.XunitException($"'{text}' is not on the screen:\n{Screen()}");
        }

        /// <summary>Waits until the screen shows the text, and returns the screen.</summary>
        public static string WaitFor(string text, double seconds = 15)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            string screen;
            while (!(screen = Screen()).Contains(text) && DateTime.Now < until)
            {
                Thread.Sleep(200);
            }
            if (!screen.Contains(text))
            {
                string state = null;
                MainThread.Invoke(() => state = $"Reload={App.Reload} Main={Xamarin.Forms.Application.Current.MainPage} Session={EvdaVex.TorleLixBase.Settings.Instance.GetString("Session.Data")} Busy={App.IsBusy} LoadMenu={App.LoadMenu}");
                string tail = log.ToString();
                throw new Xunit.Sdk.XunitException($"'{text}' not on the screen ({state}):\n{screen}\n{tail.Substring(Math.Max(0, tail.Length - 6000))}");
            }
            return screen;
        }

        /// <summary>Logs in on the login page of a freshly started app.</summary>
        public static string LogIn(string user = "anna", string password = "Anna-2026")
        {
            Launch();
            Do("tap " + Find("(Login)"));
            Do("type 1 " + user);
            Do("type 2 " + password);
            Do("tap " + Find("(Login)"));
            return WaitFor("KBOX-1001");
        }

        /// <summary>Does what the phone program does for a command, and lets the app work on it.</summary>
        public static string Do(string command, double seconds = 0.3)
        {
            Screen();
            finger.Do(command);
            Device.Program.Wait(seconds);
            return Screen();
        }
    }
}
