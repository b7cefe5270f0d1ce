// The example host: plays the engine's part for one of the game's scenes and takes commands from standard input.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Opens the scene named by the first command-line argument, or "Splash" when none is
            // given; Scenes.Open restarts the engine and the server before loading it.
            Scenes.Open(args.Length > 0 ? args[0] : "Splash");
            string line;
            // Commands are read until input ends or a line trims to "quit"; only then is
            // OnApplicationQuit broadcast and the server stopped.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Splitting into at most three pieces keeps spaces in the last one: "type Name
                // hello world" gives ["type", "Name", "hello world"].
                string[] w = line.Trim().Split(' ', 3);
                // Blank lines are skipped without echo and without advancing engine time.
                if (w[0] == "") continue;
                Console.WriteLine("> " + line.Trim());
                // rest is everything after the command, so "click Play Button" finds an object
                // named "Play Button", while arg is "Play" and last is "Button".
                string arg = w.Length > 1 ? w[1] : "", last = w.Length > 2 ? w[2] : "", rest = w.Length > 2 ? arg + " " + last : arg;
                try
                {
                    // A thrown exception, such as a parse error or a missing object from Get, is
                    // printed and the loop carries on with the next line.
                    if (!Run(w[0], arg, last, rest)) Console.WriteLine("unknown command: " + line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                // Every non-blank command, including unknown or failing ones, is followed by a
                // tenth of a second of engine time so replies and scheduled work run before the
                // next command.
                EngineHost.Run(0.1f);
            }
            EngineHost.Broadcast("OnApplicationQuit");
            Scenes.Server.Stop();
        }

        /// <summary>
        /// A null from Scenes.Find becomes an ArgumentException naming the type, which Main prints
        /// as an "error:" line.
        /// </summary>
        static T Get<T>(string name) where T : Component => Scenes.Find<T>(name) ?? throw new ArgumentException("no active " + typeof(T).Name + " named " + name);

        static bool Run(string cmd, string arg, string last, string rest)
        {
            switch (cmd)
            {
                case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click":
                    Button b = Get<Button>(rest);
                    // A non-interactable button is reported and not invoked.
                    if (b.interactable) b.onClick.Invoke();
                    else Console.WriteLine(rest + " is not interactable");
                    break;
                // Any last word other than "on" turns the toggle off.
                case "toggle": Get<Toggle>(arg).isOn = last == "on"; break;
                case "select": Get<Dropdown>(arg).value = int.Parse(last); break;
                case "type": Get<InputField>(arg).text = last; break;
                // One engine step after the input so the touch or key is seen by the scripts' next
                // update.
                case "tap": Input.Touch(Get<Transform>(rest).position); EngineHost.Step(); break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(arg)); EngineHost.Step(); break;
                // An empty payload is sent as "{}".
                case "server": Scenes.Server.SendExtension(Scenes.Player, arg, last == "" ? "{}" : last); break;
                // RoomOf sends the variable to the lobby when the seeded lobby declares it,
                // otherwise to the match room.
                case "roomvar": Scenes.Server.SetRoomVariable(Scenes.RoomOf(arg), arg, last); break;
                case "uservar": Scenes.Server.SetUserVariable(Scenes.Player, arg, last); break;
                case "opponent": Scenes.Server.SendObjectMessage(Scenes.Opponent, Scenes.Match, rest); break;
                case "say": Scenes.Server.SendPublicMessage(Scenes.Opponent, Scenes.Match, rest); break;
                case "drop": Scenes.Server.Drop(arg == "opponent" ? Scenes.Opponent : Scenes.Player); break;
                case "pause": EngineHost.Broadcast("OnApplicationPause", bool.Parse(arg)); break;
                // A number is stored as an int and anything else as a string: "pref volume 5"
                // stores 5, "pref name bob" stores "bob".
                case "pref": if (int.TryParse(last, out int n)) PlayerPrefs.SetInt(arg, n); else PlayerPrefs.SetString(arg, last); break;
                case "load": Scenes.Load(rest); break;
                case "show": Scenes.Show(); break;
                default: return false;
            }
            return true;
        }
    }
}
