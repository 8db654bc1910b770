// The example's start: boots the game from the boot scene on the engine stand-in, with the feedback
// server stand-in on this machine, and drives it from typed commands, one a line. After each
// command it prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using FeedbackServerStandIn;
using LostInBardo;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Help is printed once at start and again after any line Execute rejects; its verbs are
        /// exactly the cases the switch in Execute accepts, with "key" accepting only "escape".
        /// </summary>
        const string Help = "commands: move X Y | click X Y | rclick X Y | at NAME | rat NAME | cell N | rcell N | " +
                            "key escape | wheel N | button NAME | type TEXT | wait SECONDS | quit";

        public static void Main(string[] args)
        {
            // The first argument names the saves folder, handed to World.Register as the prefs
            // folder; without one, a "saves" folder beside the program's files is used.
            var prefs = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "saves");
            // The server lives until Main returns, after the loop and the last frame; its Url
            // becomes the feedback form's "_url" through World.Register and BuildFeedbackForm.
            using var server = FeedbackServer.Start();
            World.Register(prefs, server.Url, quiet: true);
            EngineHost.Boot();
            EngineHost.Run(2f);
            Console.WriteLine(Help);
            Console.WriteLine(Screen());
            string line;
            // QuitRequested is checked before each read, so a quit requested by the last command
            // ends the loop without waiting for more input; end of input (ReadLine returning null)
            // also ends it.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Blank lines are skipped without an echo or a screen print.
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                // The trimmed command is echoed first, so the transcript pairs each command with
                // the screen after it; an unknown command prints Help and is still followed by the
                // screen.
                if (!Execute(line.Trim())) Console.WriteLine(Help);
                Console.WriteLine(Screen());
            }
            // Quit is requested here only when input ran out, and one more frame runs in either
            // case.
            if (!EngineHost.QuitRequested) UnityEngine.Application.Quit();
            EngineHost.Frame();
        }

        /// <summary>
        /// Parsing uses the invariant culture, so "1.5" means one and a half on any machine locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one command; false when it is not understood.</summary>
        public static bool Execute(string line)
        {
            // Only the first space splits, so "type hello world" gives the verb "type" and the arg
            // "hello world", which type receives whole; xy splits the arg again for the two-number
            // verbs, e.g. "click 640 360" gives "640" and "360".
            var parts = line.Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1] : string.Empty;
            var xy = arg.Split(' ');
            switch (parts[0])
            {
                case "move": EngineHost.MovePointer(F(xy[0]), F(xy[1])); EngineHost.Frame(); break;
                case "click": EngineHost.Click(F(xy[0]), F(xy[1])); break;
                case "rclick": EngineHost.Click(F(xy[0]), F(xy[1]), 1); break;
                case "at":
                case "rat":
                    // "at" left-clicks and "rat" right-clicks (button 1) the named object's screen
                    // point; a missing object prints a note but still returns true, so Help is not
                    // shown.
                    var target = EngineHost.Find(arg);
                    if (target == null) { Console.WriteLine("no object " + arg); return true; }
                    var p = World.ScreenPoint(target);
                    EngineHost.Click(p.x, p.y, parts[0] == "at" ? 0 : 1);
                    break;
                case "cell":
                case "rcell":
                    // Picks the cell whose CellNumber equals the argument, then clicks where that
                    // cell shows through the UI camera.
                    var cell = GameManager.InventoryData.GetInventoryContents().FirstOrDefault(c => c.CellNumber == int.Parse(arg));
                    if (cell == null) { Console.WriteLine("no cell " + arg); return true; }
                    var c = World.ScreenPoint(cell.gameObject);
                    EngineHost.Click(c.x, c.y, parts[0] == "cell" ? 0 : 1);
                    break;
                // Only "key escape" matches; any other key falls to default and is reported as not
                // understood.
                case "key" when arg == "escape": EngineHost.Key(KeyCode.Escape); break;
                case "wheel": EngineHost.Wheel(F(arg)); break;
                case "button": if (!EngineHost.PressButton(arg)) Console.WriteLine("no button " + arg); break;
                case "type": if (!EngineHost.Type(arg)) Console.WriteLine("no input field on screen"); break;
                case "wait": EngineHost.Run(F(arg)); break;
                // quit runs a frame right after the request and then the common frame below, two
                // frames in all.
                case "quit": UnityEngine.Application.Quit(); EngineHost.Frame(); break;
                default: return false;
            }
            // One more frame, so objects shown by the command have started.
            EngineHost.Frame();
            return true;
        }

        /// <summary>The scene, the player, every visible text, the hand, the inventory and the cursor.</summary>
        public static string Screen()
        {
            // The result is one status line, one inventory line, then one indented line per
            // visible text.
            var im = GameManager.InterfaceManager;
            var player = GameManager.PlayerController.transform.position;
            // Texts inside inventory cells are left out, since the inventory line shows the cells;
            // newlines are flattened so each text stays on one line.
            var texts = EngineHost.VisibleTexts().Where(t => t.GetComponentInParent<InventoryCell>() == null)
                .Select(t => t.name + ": " + t.text.Replace("\n", " "));
            // The hand shows the dragged item and its count, e.g. "02_Kit_Stone x2", or "empty".
            var hand = im.CurrentlyDragged != null ? im.CurrentlyDragged.Item_Id + " x" + im.CurrentlyDraggedCount : "empty";
            // Only cells whose parent object is active are listed; the count is added only above
            // one and an empty cell shows "-", e.g. "[0] 02_Kit_Stone x2 [1] -".
            var cells = GameManager.InventoryData.GetInventoryContents()
                .Where(c => c.transform.parent.gameObject.activeSelf)
                .Select(c => "[" + c.CellNumber + "] " + (c.Item != null ? c.ItemId + (c.Count > 1 ? " x" + c.Count : string.Empty) : "-"));
            // These names, and "Posters", are objects World.BuildBoot creates; "open" lists the
            // active ones, then each active child of Posters by name.
            var open = new[] { "MainMenu", "FeedbackForm", "DimBackground" }.Where(n => EngineHost.Find(n).activeSelf)
                .Concat(EngineHost.Find("Posters").transform.Cast<Transform>().Where(p => p.gameObject.activeSelf).Select(p => p.name));
            // The invariant culture keeps the F1 coordinates dotted, e.g. "player: (0.0, -2.0)"
            // for the starting position.
            return string.Format(CultureInfo.InvariantCulture,
                "scene: {0} | player: ({1:F1}, {2:F1}) | cursor: {3} | hand: {4} | open: {5}\ninventory: {6}\n{7}",
                EngineHost.ActiveScene, player.x, player.y, EngineHost.Cursor != null ? EngineHost.Cursor.name : "none", hand,
                string.Join(", ", open), string.Join(" ", cells), string.Join("\n", texts.Select(t => "  " + t)));
        }
    }
}
