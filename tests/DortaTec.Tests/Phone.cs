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
        private static bool isStarted;
        private static readonly Device.Display display = new Device.Display();
        private static readonly Device.Finger finger = new Device.Finger(display);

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
                if (freshInstall)
                {
                    Android.Stubs.Phone.DataFolder = Path.Combine(Path.GetTempPath(), "dortatec-tests-" + Guid.NewGuid().ToString("N"));
                }
                if (MainThread.Thread == null)
                {
                    MainThread.Start(CancellationToken.None);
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
