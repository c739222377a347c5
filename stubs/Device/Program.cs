// Stands in for the phone: the launcher starts the app's MainActivity on the Android stand-in (which creates it
// and calls AttachBaseContext and OnCreate, as Android does), then the screen is shown as text after each typed
// touch. Settings: LORMEBEX_ENV, the APIEnvironment the app talks to (default Local, the cloud stand-in on this
// machine); LORMEBEX_LOGCAT, a file to write logcat to. Touches (a text matches without case, whole first, then
// in part):
//   tap TEXT                  a button, row, toolbar item, segment, text with a tap gesture, dialog button, notification
//   tap ROW > ACTION          a row's context action
//   type [FIELD =] TEXT       into an entry or dialog field (the first one when FIELD is left out)
//   pick [PICKER =] VALUE     a picker's value
//   back | show | wait TEXT [SECONDS] | quit
//   push TITLE | BODY [| KEY=VALUE, ...]   a push message from the cloud, as Firebase hands it to the app
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using LormeBex;
using LormeBex.Droid;
using Torlalor.PowerCommand.MobileClient;

namespace Device
{
    public static class Program
    {
        public static void Main()
        {
            if (Environment.GetEnvironmentVariable("LORMEBEX_LOGCAT") is string logcat)
                Trace.Listeners.Add(new TextWriterTraceListener(logcat));
            Trace.AutoFlush = true;
            Start(Enum.Parse<APIEnvironment>(Environment.GetEnvironmentVariable("LORMEBEX_ENV") ?? "Local", true));
            Console.WriteLine("touches: tap TEXT | tap ROW > ACTION | type [FIELD =] TEXT | pick [PICKER =] VALUE | back | wait TEXT [SECONDS]"
                + " | push TITLE | BODY [| KEY=VALUE, ...] | show | quit");
            Console.WriteLine(Settle());
            while (true)
            {
                if (!Console.IsInputRedirected)
                    Console.Write("> ");
                var line = Console.ReadLine()?.Trim();
                if (line == null || line == "quit")
                    break;
                if (line.Length == 0)
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                try
                {
                    Console.WriteLine(Touch(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
        }

        /// <summary>Points the app at the environment and starts MainActivity from the launcher.</summary>
        public static void Start(APIEnvironment env)
        {
            App.TargetEnv = env;
            Screen.AttachSignIn();
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)));
            DeviceScreen.Send(() => { });
        }

        /// <summary>Does one typed touch and returns the screen once it has settled.</summary>
        public static string Touch(string line)
        {
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            var opened = DeviceScreen.Opened.Length;
            switch (verb)
            {
                case "tap":
                    var parts = rest.Split(" > ", 2);
                    OnUi(items =>
                    {
                        var item = Find(items, parts[0], x => x.Tap != null || x.Actions != null);
                        if (!item.Enabled)
                            throw new InvalidOperationException(item.Text + " is disabled");
                        if (parts.Length == 1)
                            item.Tap();
                        else
                            item.Actions.First(a => Matches(a.Key, parts[1], true) || Matches(a.Key, parts[1], false)).Value();
                    });
                    break;
                case "type":
                case "pick":
                    var field = rest.Split(" = ", 2);
                    var value = field[field.Length - 1];
                    OnUi(items =>
                    {
                        var fit = verb == "type" ? (Func<Item, bool>)(x => x.Type != null) : x => x.Pick != null && (field.Length > 1 || x.Choices.Contains(value, StringComparer.OrdinalIgnoreCase));
                        var item = field.Length > 1 ? Find(items, field[0], fit) : items.First(fit);
                        if (verb == "type")
                            item.Type(value);
                        else
                            item.Pick(item.Choices.FindIndex(c => c.Equals(value, StringComparison.OrdinalIgnoreCase)));
                    });
                    break;
                case "back":
                    DeviceScreen.Send(Screen.Back);
                    break;
                case "wait":
                    var wait = Regex.Match(rest, @"^(.*?)(?:\s+(\d+))?$");
                    var (text, until) = (wait.Groups[1].Value, DateTime.Now.AddSeconds(wait.Groups[2].Success ? int.Parse(wait.Groups[2].Value) : 30));
                    while (Read().IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        if (DateTime.Now > until)
                            throw new TimeoutException("\"" + text + "\" did not show");
                        Thread.Sleep(100);
                    }
                    break;
                case "push":
                    var push = rest.Split('|').Select(p => p.Trim()).ToArray();
                    var data = push.Length > 2 ? push[2].Split(',').Select(p => p.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "") : new Dictionary<string, string>();
                    DeviceScreen.Push(push[0], push.Length > 1 ? push[1] : null, data);
                    break;
                case "show":
                    break;
                default:
                    throw new ArgumentException("unknown touch: " + verb);
            }
            // What the touch opened in another app (browser, dialer, mail) is shown after the screen.
            return string.Join(Environment.NewLine, DeviceScreen.Opened.Skip(opened).Select(i => "opened " + i.Data).Prepend(Settle()));
        }

        static void OnUi(Action<List<Item>> touch) => DeviceScreen.Send(() => touch(Screen.Read()));

        static Item Find(List<Item> items, string text, Func<Item, bool> fit) =>
            items.Where(fit).FirstOrDefault(x => Matches(x.Text, text, true)) ?? items.Where(fit).FirstOrDefault(x => Matches(x.Text, text, false))
            ?? throw new ArgumentException("nothing to touch named \"" + text + "\"");

        static bool Matches(string name, string text, bool whole) => name != null &&
            (whole ? name.Equals(text, StringComparison.OrdinalIgnoreCase) : name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);

        public static string Read()
        {
            string screen = null;
            DeviceScreen.Send(() => screen = string.Join(Environment.NewLine, Screen.Read()));
            return screen;
        }

        /// <summary>The app's requests to the cloud that have not been answered yet (the hub's open stream aside).</summary>
        static int loading;

        static Program() => DiagnosticListener.AllListeners.Subscribe(new Watch<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Watch<KeyValuePair<string, object>>(e =>
                {
                    var request = e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) as HttpRequestMessage;
                    if (request == null || request.RequestUri.AbsolutePath.Contains("/signalr/"))
                        return;
                    if (e.Key.EndsWith("Out.Start"))
                        Interlocked.Increment(ref loading);
                    else if (e.Key.EndsWith("Out.Stop"))
                        Interlocked.Decrement(ref loading);
                }));
        }));

        class Watch<T>(Action<T> next) : IObserver<T>
        {
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        /// <summary>The screen once it has not changed for half a second with nothing loading (or after ten seconds).</summary>
        public static string Settle()
        {
            var (screen, since, start) = (Read(), DateTime.Now, DateTime.Now);
            while ((DateTime.Now - since < TimeSpan.FromMilliseconds(500) || Volatile.Read(ref loading) > 0) && DateTime.Now - start < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(100);
                var now = Read();
                if (now != screen)
                    (screen, since) = (now, DateTime.Now);
            }
            return screen;
        }
    }
}
