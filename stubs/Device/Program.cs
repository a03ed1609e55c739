// Stand-in for the phone: the project's start. It does what Android does for the app (starts the
// launcher activity with an intent, runs the main thread) and is the screen and the finger: after each
// command it prints the shown page and reads the next command from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Stubs;
using Xamarin.Forms;

namespace Device
{
    /// <summary>
    /// Main reads --data, --night and --picture and any KEY=VALUE argument as a launch extra, then
    /// runs the main thread on the calling thread. A background thread meanwhile reads commands,
    /// hands each to the finger, waits for the queue and redraws. At quit or end of input it posts
    /// SendSleep and cancels, and Main returns 0.
    /// </summary>
    public static class Program
    {
        private const string Help = "commands: tap N | type N TEXT | pick N INDEX | toggle N | select N | refresh N | swipe left|right | menu | back | picture FILE | push KEY=VALUE... | notifications | open N | night on|off | wait SECONDS | show | quit";

        public static int Main(string[] args)
        {
            var extras = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        Phone.DataFolder = Path.GetFullPath(args[++i]);
                        break;
                    case "--night":
                        Phone.NightMode = true;
                        break;
                    case "--picture":
                        Phone.PictureFile = Path.GetFullPath(args[++i]);
                        break;
                    default:
                        int eq = args[i].IndexOf('=');
                        if (eq > 0)
                        {
                            extras.Add(new KeyValuePair<string, string>(args[i].Substring(0, eq), args[i].Substring(eq + 1)));
                        }
                        break;
                }
            }
            Directory.CreateDirectory(Phone.DataFolder);
            Phone.LogWritten += line => Console.Error.WriteLine("[log] " + line);
            MainThread.Crashed += e => Console.Error.WriteLine("[crash] " + e);

            var display = new Display();
            var finger = new Finger(display);
            using (var quit = new CancellationTokenSource())
            {
                MainThread.Post(() => Launcher.Launch(extras));
                var input = new Thread(() =>
                {
                    Wait(1);
                    Show(display);
                    Console.WriteLine(Help);
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length == 0 || line.StartsWith("#"))
                        {
                            continue;
                        }
                        Console.WriteLine("> " + line);
                        if (line == "quit")
                        {
                            break;
                        }
                        try
                        {
                            finger.Do(line);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("! " + e.Message);
                        }
                        Wait(0.5);
                        Show(display);
                    }
                    MainThread.Post(() => Application.Current?.SendSleep());
                    Wait(0.5);
                    quit.Cancel();
                }) { IsBackground = true };
                input.Start();
                MainThread.Run(quit.Token);
            }
            return 0;
        }

        /// <summary>Lets the main thread work for a while, then waits until its queue is empty.</summary>
        public static void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            MainThread.Drain();
        }

        private static void Show(Display display)
        {
            string screen = null;
            MainThread.Invoke(() => screen = display.Draw());
            Console.WriteLine("----------------------------------------");
            Console.Write(screen);
            Console.WriteLine("----------------------------------------");
        }
    }
}
