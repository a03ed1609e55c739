using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace DortaTec.Tests
{
    /// <summary>
    /// The phone the tests run the app on: a fresh data folder and the main thread of the Android stand-in.
    /// </summary>
    public static class Phone
    {
        private static readonly object started = new object();
        private static bool isStarted;

        /// <summary>Brings up the Forms platform and the app once for the whole test run.</summary>
        public static void Start()
        {
            lock (started)
            {
                if (isStarted)
                {
                    return;
                }
                Android.Stubs.Phone.DataFolder = Path.Combine(Path.GetTempPath(), "dortatec-tests-" + Guid.NewGuid().ToString("N"));
                Android.Stubs.MainThread.Start(CancellationToken.None);
                Android.Stubs.MainThread.Invoke(() =>
                {
                    Forms.Init(new Android.App.Activity(), null);
                    new App();
                });
                isStarted = true;
            }
        }

        public static void Run(Action action)
        {
            Start();
            Android.Stubs.MainThread.Invoke(action);
        }
    }
}
