/*
 * Drives the game from a text console. Run starts the scenes through Game.Start and reads input
 * lines on a background thread into a concurrent queue. On the main thread it takes at most one
 * queued command per pass, steps the engine, and every half second prints the screen lines that
 * were not shown the last time. Execute turns a command into a key, pad button, axis, click, typed
 * text or pad plug call on EngineHost, and View and Describe walk the active object tree to
 * produce the screen lines. The queue is the only state the two threads share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// Runs the game's frames in real time, hands each command typed at the console to the engine's input, and
    /// shows what is on the screen (its texts and buttons) when it changes.
    /// </summary>
    public static class ConsoleGame
    {
        /// <summary>
        /// The pause after each pass is (int)(1000 / 30) = 33 ms; it does not subtract the time the
        /// pass itself took.
        /// </summary>
        const float FRAME_TIME = 1f / 30f;
        /// <summary>
        /// Seconds to wait after a command before the next one is taken, so down down return
        /// spreads over at least 0.6 s.
        /// </summary>
        const float COMMAND_GAP = 0.3f;
        const float VIEW_INTERVAL = 0.5f;

        /// <summary>
        /// Keys are lower case because Split and Execute lower the word before the lookup; up,
        /// down, left and right on their own press keys, while pad up and the like move the d-pad
        /// axes.
        /// </summary>
        static readonly Dictionary<string, KeyCode> KEYS = new Dictionary<string, KeyCode>
        {
            { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
            { "return", KeyCode.Return }, { "escape", KeyCode.Escape }, { "d", KeyCode.D }, { "f12", KeyCode.F12 },
        };

        /// <summary>The pad's buttons, by the names of the game's input manager.</summary>
        static readonly Dictionary<string, string> BUTTONS = new Dictionary<string, string>
        {
            { "a", "XBOX_ButtonA" }, { "b", "XBOX_ButtonB" }, { "x", "XBOX_ButtonX" }, { "y", "XBOX_ButtonY" },
            { "l", "XBOX_ButtonLeftShoulder" }, { "r", "XBOX_ButtonRightShoulder" }, { "start", "XBOX_ButtonStart" }, { "back", "XBOX_ButtonBack" },
        };

        /// <summary>The pad's d-pad, by the axes of the game's input manager.</summary>
        static readonly Dictionary<string, (string, float)> DPAD = new Dictionary<string, (string, float)>
        {
            { "up", ("XBOX360_ControllerDPadVertical", 1f) }, { "down", ("XBOX360_ControllerDPadVertical", -1f) },
            { "left", ("XBOX360_ControllerDPadHorizontal", -1f) }, { "right", ("XBOX360_ControllerDPadHorizontal", 1f) },
        };

        /// <summary>
        /// Passed to SetJoysticks on pad on; pad off passes an empty string instead.
        /// </summary>
        public const string PAD_NAME = "Controller (Xbox One For Windows)";

        const string HELP =
            "Keys: up down left right return escape d f12 | pad: a b x y l r start back | key NAME (any key, e.g. key w)\n" +
            "click NAME (a button, or a cheats GUI button by the start of its label) | type NAME TEXT (an input field)\n" +
            "pad on|off, pad up|down|left|right (the d-pad of a plugged pad) | wait SECONDS | look | help | quit. Several keys may go on one line: down down return";

        public static void Run(TextReader input)
        {
            Console.WriteLine("Super Blackjack Battle 2 Turbo Edition - at the console. Type help for the commands.");
            Game.Start();

            var commands = new ConcurrentQueue<string>();
            // ReadLine blocks here, off the main loop; when input ends the thread queues quit, and
            // IsBackground keeps it from holding the process open.
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    foreach (string command in Split(line)) commands.Enqueue(command);
                commands.Enqueue("quit");
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            double lastFrame = 0, nextCommand = 0, nextView = 0;
            var shown = new HashSet<string>();
            while (!EngineHost.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                // The gap check comes before TryDequeue, so commands stay queued until nextCommand
                // has passed.
                if (now >= nextCommand && commands.TryDequeue(out string command))
                {
                    // Set before the command is handled so a valid wait can overwrite it: wait 2
                    // delays the next command by 2 s instead of 0.3 s. A wait with an unparsable
                    // number falls through to Execute, which does not know wait and prints HELP.
                    nextCommand = now + COMMAND_GAP;
                    // InvariantCulture makes wait 0.5 parse with a dot whatever the machine's
                    // locale.
                    if (command.StartsWith("wait ") && float.TryParse(command.Substring(5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                        nextCommand = now + seconds;
                    else if (command == "quit")
                        break;
                    else if (command == "look")
                        Console.WriteLine(string.Join("\n", View()));
                    else if (!Execute(command))
                        Console.WriteLine(HELP);
                }

                // The step is the real time since the last pass, capped at 0.1 s, so after a 0.5 s
                // stall the engine advances only 0.1 s.
                EngineHost.Step((float)Math.Min(0.1, now - lastFrame));
                lastFrame = now;

                if (now >= nextView)
                {
                    nextView = now + VIEW_INTERVAL;
                    List<string> view = View();
                    // Only lines missing from the previous view are printed, and then shown is
                    // replaced, so a line that disappears and comes back is printed again.
                    foreach (string line in view.Where(l => !shown.Contains(l)))
                        Console.WriteLine("  | " + line);
                    shown = new HashSet<string>(view);
                }
                Thread.Sleep((int)(FRAME_TIME * 1000));
            }
            Console.WriteLine("Bye.");
        }

        /// <summary>A line of keys is split into one command a key; other lines are one command.</summary>
        static IEnumerable<string> Split(string line)
        {
            // down down return becomes three commands because every word is a key or pad button;
            // click Button_Hit stays one command, a single word is one command, and a blank line
            // gives none.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1 && words.All(w => KEYS.ContainsKey(w.ToLower()) || BUTTONS.ContainsKey(w.ToLower())))
                return words;
            return words.Length == 0 ? new string[0] : new[] { line.Trim() };
        }

        /// <summary>
        /// Hands one command to the engine for the next frame: a key, a pad button, a click on a button, text typed
        /// in an input field, or a pad plugged in or out. False when the command is unknown.
        /// </summary>
        public static bool Execute(string command)
        {
            // Split into at most three parts so type keeps the spaces in its text: type
            // InputField_Chat hello there gives the text hello there.
            string[] words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // An empty command counts as handled, so it prints no help.
            if (words.Length == 0) return true;
            string verb = words[0].ToLower();

            // Keys and pad buttons are checked before the verbs.
            if (KEYS.TryGetValue(verb, out KeyCode key))
            {
                EngineHost.Press(key);
                return true;
            }
            if (BUTTONS.TryGetValue(verb, out string button))
            {
                EngineHost.PressButton(button);
                return true;
            }
            switch (verb)
            {
                // Enum.TryParse ignores case here, so key w and key W both give KeyCode.W; it also
                // accepts a numeric string.
                case "key" when words.Length > 1 && Enum.TryParse(words[1], true, out KeyCode anyKey):
                    EngineHost.Press(anyKey);
                    return true;
                case "click" when words.Length > 1:
                    // Cuts the six characters of click and its space off the trimmed command, so
                    // unlike words[1] the name may contain spaces.
                    Click(command.Trim().Substring(6).Trim());
                    return true;
                case "type" when words.Length > 1:
                    // type with only a name sets the field to an empty string.
                    Type(words[1], words.Length > 2 ? words[2] : string.Empty);
                    return true;
                case "pad" when words.Length > 1 && (words[1] == "on" || words[1] == "off"):
                    EngineHost.SetJoysticks(words[1] == "on" ? PAD_NAME : string.Empty);
                    return true;
                case "pad" when words.Length > 1 && DPAD.TryGetValue(words[1], out (string axis, float value) dpad):
                    EngineHost.MoveAxis(dpad.axis, dpad.value);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The component of this type on the active game object of this name, as on the screen.</summary>
        public static T Find<T>(string name) where T : Component =>
            EngineHost.Objects.Where(go => go.name == name && go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// A name with no active Button goes to ClickGui; otherwise Mouse0 is pressed whether or
        /// not the button is interactable, and onClick is invoked directly only when it is.
        /// </summary>
        static void Click(string name)
        {
            Button button = Find<Button>(name);
            if (button == null)
            {
                EngineHost.ClickGui(name);
                return;
            }
            EngineHost.Press(KeyCode.Mouse0);
            if (button.interactable) button.onClick.Invoke();
            else Console.WriteLine("  (" + name + " can't be pressed now)");
        }

        static void Type(string name, string text)
        {
            InputField field = Find<InputField>(name);
            // Sets the text directly, without any key presses.
            if (field != null) field.text = text;
            else Console.WriteLine("  (no input field " + name + ")");
        }

        /// <summary>
        /// What the screen shows: the texts, the buttons (* the selected one) and the cards of the active UI, and the
        /// cheats window's buttons.
        /// </summary>
        public static List<string> View()
        {
            var lines = new List<string>();
            // Starts from parentless active objects; Describe walks each subtree and builds paths
            // such as Arena/Button_Hit.
            foreach (GameObject root in EngineHost.Objects.Where(go => go.transform.parent == null && go.activeInHierarchy))
                Describe(root.transform, root.name, lines);
            if (EngineHost.GuiButtons.Count > 0)
                lines.Add("Cheats: " + string.Join(" ", EngineHost.GuiButtons.Select(b => "[" + b + "]")));
            return lines;
        }

        static void Describe(Transform node, string path, List<string> lines)
        {
            // Each active node adds its own lines and then its children's; a button ends the walk
            // for its subtree, so its label and images appear once, on the button's own line.
            GameObject go = node.gameObject;
            if (!go.activeInHierarchy) return;

            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                Text label = go.GetComponentInChildren<Text>();
                string selected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go ? "*" : string.Empty;
                string art = string.Join(" ", go.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name));
                // Produces lines such as Arena/Button_Hit: [HIT]* when the button is selected,
                // with (off) when it is not interactable and the names of any sprites under it; an
                // empty label falls back to the object's name.
                lines.Add(path + ": [" + (label != null && label.text.Length > 0 ? label.text : go.name) + "]" + selected + (button.interactable ? string.Empty : " (off)") + (art.Length > 0 ? " " + art : string.Empty));
                return;
            }

            // Rows whose name starts with Cards list the sprite names of their active Card
            // children, with ? for a missing sprite; the walk continues into the children, so the
            // Total text is printed too.
            if (go.name.StartsWith("Cards"))
            {
                string cards = string.Join(" ", node.Cast<Transform>().Where(c => c.name.StartsWith("Card") && c.gameObject.activeSelf)
                                                     .Select(c => c.GetComponent<Image>().sprite?.name ?? "?"));
                if (cards.Length > 0) lines.Add(path + ": " + cards);
            }

            Slider slider = go.GetComponent<Slider>();
            if (slider != null) lines.Add(path + ": " + slider.value + "/" + slider.maxValue);
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) lines.Add(path + ": " + (toggle.isOn ? "on" : "off"));

            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0)
                lines.Add(path + ": " + text.text.Replace("\n", " "));

            foreach (Transform child in node)
                Describe(child, path + "/" + child.name, lines);
        }
    }
}
