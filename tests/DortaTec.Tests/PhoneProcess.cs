using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace DortaTec.Tests
{
    /// <summary>
    /// The phone program (stubs/Device) run as its own process, as the start script runs it, driven
    /// command by command: each test gets a phone of its own, as a user does.
    /// </summary>
    public sealed class PhoneProcess : IDisposable
    {
        private const string Rule = "----------------------------------------";
        private readonly Process process;
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        private readonly StringBuilder log = new StringBuilder();

        public PhoneProcess(params string[] arguments) : this(null, true, arguments)
        {
        }

        /// <summary>A phone on a data folder (null for a new install), trusting the server's test CA or not.</summary>
        public PhoneProcess(string dataFolder, bool trustServer, params string[] arguments)
        {
            Phone.StartServer();
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "dortatec-phone-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppContext.BaseDirectory };
            if (!trustServer)
            {
                start.Environment.Remove("SSL_CERT_FILE");
            }
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(DataFolder);
            foreach (string argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { lock (log) { log.AppendLine(e.Data); } };
            process.BeginErrorReadLine();
            new Thread(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            Screen = ReadScreen();
        }

        public string DataFolder { get; }

        /// <summary>What the phone wrote to its log (standard error) so far.</summary>
        public string Log
        {
            get
            {
                lock (log)
                {
                    return log.ToString();
                }
            }
        }

        /// <summary>A setting the app has stored in its data folder, as text.</summary>
        public string Stored(string key)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    var entries = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, string[]>>(File.ReadAllText(Path.Combine(DataFolder, "PropertyStore.forms")));
                    return entries.TryGetValue(key, out var entry) ? System.Text.Json.Nodes.JsonNode.Parse(entry[1]).ToString() : null;
                }
                catch (Exception e) when ((e is IOException || e is System.Text.Json.JsonException) && attempt < 20)
                {
                    // The app is writing the file just now.
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>Waits until the stored setting is no longer the value given.</summary>
        public void WaitForStored(string key, string before, double seconds = 15)
        {
            Assert.True(Until(() => Stored(key) != before, seconds), $"{key} is still {before}");
        }

        /// <summary>What the phone printed between the last command and its screen (the notification list).</summary>
        public string Printed { get; private set; }

        /// <summary>The screen the phone printed last.</summary>
        public string Screen { get; private set; }

        private string ReadScreen()
        {
            var text = new StringBuilder();
            var printed = new StringBuilder();
            bool inside = false;
            foreach (string line in lines.GetConsumingEnumerable())
            {
                if (line == Rule)
                {
                    if (inside)
                    {
                        Printed = printed.ToString();
                        return text.ToString();
                    }
                    inside = true;
                    continue;
                }
                (inside ? text : printed).AppendLine(line);
            }
            throw new Xunit.Sdk.XunitException("the phone program ended:\n" + text);
        }

        /// <summary>Types a command on the phone, lets the app work on it for a while, and returns the screen.</summary>
        public string Do(string command, double seconds = 0.5)
        {
            process.StandardInput.WriteLine(command);
            Screen = ReadScreen();
            if (seconds > 0)
            {
                process.StandardInput.WriteLine("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
                Screen = ReadScreen();
            }
            return Screen;
        }

        /// <summary>Waits until the screen shows the text, and returns the screen.</summary>
        public string WaitFor(string text, double seconds = 15)
        {
            Assert.True(Until(() => Screen.Contains(text), seconds), $"'{text}' is not on the screen:\n{Screen}");
            return Screen;
        }

        /// <summary>Lets the phone work until the condition holds or the time is up, and tells whether it holds.</summary>
        private bool Until(Func<bool> condition, double seconds)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < until;)
            {
                Do("wait 0.3", 0);
            }
            return condition();
        }

        /// <summary>
        /// Waits until the app has had the server's answer to a list key ("requests" or "alarms") as often
        /// as given, as its log shows, and lets it work on the last one.
        /// </summary>
        public void WaitForAnswers(string key, int count, double seconds = 15)
        {
            int Answers() => Log.Split('\n').Count(l => l.Contains(": {\"" + key + "\":"));
            Assert.True(Until(() => Answers() >= count, seconds), $"{Answers()} answers to {key}:\n{Log}");
            Do("wait 0.5", 0);
        }

        /// <summary>The number of the usable item nearest before the text, on the first line that holds it.</summary>
        public int Find(string text)
        {
            foreach (string line in Screen.Split('\n'))
            {
                int at = line.IndexOf(text, StringComparison.Ordinal);
                int open = at < 0 ? -1 : line.LastIndexOf('[', at);
                if (open >= 0)
                {
                    return int.Parse(line.Substring(open + 1, line.IndexOf(']', open) - open - 1));
                }
            }
            throw new Xunit.Sdk.XunitException($"'{text}' is not on the screen:\n{Screen}");
        }

        /// <summary>The number of the first usable item on the lines after the one that holds the text (a switch under its label).</summary>
        public int After(string text)
        {
            foreach (string line in Screen.Split('\n').SkipWhile(l => !l.Contains(text)).Skip(1))
            {
                int open = line.IndexOf('[');
                if (open >= 0)
                {
                    return int.Parse(line.Substring(open + 1, line.IndexOf(']', open) - open - 1));
                }
            }
            throw new Xunit.Sdk.XunitException($"nothing usable after '{text}':\n{Screen}");
        }

        /// <summary>Finds the text and does the command with its number.</summary>
        public string Do(string command, string text, double seconds = 0.5) => Do(command + " " + Find(text), seconds);

        /// <summary>Taps the item of the text and waits until the screen shows what the tap brings, and returns the screen.</summary>
        public string Tap(string text, string until)
        {
            Do("tap", text);
            return WaitFor(until);
        }

        /// <summary>Logs in as a user of the server's data and waits for the overview.</summary>
        public string LogIn(string user = "anna", string password = "Anna-2026")
        {
            SendLogin(user, password);
            return WaitFor("KBOX-1001");
        }

        /// <summary>Opens the login page from the carousel, enters user and password and taps Login.</summary>
        public void SendLogin(string user, string password)
        {
            Do("tap", "(Login)");
            Do("type 1 " + user, 0);
            Do("type 2 " + password, 0);
            Do("tap", "(Login)");
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                if (!process.WaitForExit(10000))
                {
                    process.Kill();
                }
            }
            finally
            {
                process.Dispose();
            }
        }
    }
}
