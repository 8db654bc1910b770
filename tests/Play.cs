// Drives the game as a player does: from the example's boot scene, on the engine stand-in, with the
// pointer, the buttons and the keys, reading what the screen and the game then show.
using System;
using System.IO;
using System.Linq;
using Example;
using LostInBardo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class Play : IDisposable
    {
        protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>Registers the example's scenes; a test may register levels of its own after it.</summary>
        protected void Register(string feedbackUrl = "http://127.0.0.1:9/newfeedback") => World.Register(Prefs, feedbackUrl, quiet: true);

        /// <summary>Starts the game from the boot scene and lets the first level come up.</summary>
        protected void Start(Action registerMore = null)
        {
            Register();
            registerMore?.Invoke();
            EngineHost.Boot();
            EngineHost.Run(2f);
        }

        /// <summary>Quits and starts again in the same preferences folder, as a second run does.</summary>
        protected void Restart(Action registerMore = null)
        {
            UnityEngine.Application.Quit();
            EngineHost.Frame();
            Start(registerMore);
        }

        /// <summary>Registers a level of the test's own (with what every level has) and goes there as a door does.</summary>
        protected static void EnterLevel(string name, Action build)
        {
            EngineHost.RegisterScene(name, () =>
            {
                World.Level();
                build();
            });
            GameManager.SceneSwitcher.SwitchLevel(name);
            EngineHost.Run(3f);
        }

        /// <summary>Runs frames until the condition holds, at most the given seconds; returns whether it held.</summary>
        protected static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            for (var t = 0f; t < seconds; t += EngineHost.StepSeconds)
            {
                if (condition()) return true;
                EngineHost.Frame();
            }
            return condition();
        }

        /// <summary>An item of InventoryData.Items by id.</summary>
        protected static ItemInteractive Template(string id) => World.Items[id];

        public void Dispose()
        {
            if (Directory.Exists(Prefs)) Directory.Delete(Prefs, true);
        }

        protected static InterfaceManager Ui => GameManager.InterfaceManager;
        protected static InventoryData Inventory => GameManager.InventoryData;
        protected static PlayerController Player => GameManager.PlayerController;

        protected static GameObject Find(string name) => EngineHost.Find(name);

        /// <summary>Clicks an object where it shows on the screen, through its camera.</summary>
        protected static void ClickOn(GameObject target, int button = 0)
        {
            var p = World.ScreenPoint(target);
            EngineHost.Click(p.x, p.y, button);
        }

        protected static void ClickOn(string name, int button = 0) => ClickOn(Find(name), button);

        protected static void PointAt(GameObject target)
        {
            var p = World.ScreenPoint(target);
            EngineHost.MovePointer(p.x, p.y);
            EngineHost.Frame();
        }

        protected static InventoryCell Cell(int number) => Inventory.GetInventoryContents().First(c => c.CellNumber == number);

        protected static void ClickCell(int number, int button = 0) => ClickOn(Cell(number).gameObject, button);

        protected static string Said => Find("MainBubble").GetComponent<Text>().text;

        protected static string Text(string name) => Find(name).GetComponent<Text>().text;

        protected static string Hand => Ui.CurrentlyDragged != null ? Ui.CurrentlyDragged.Item_Id : null;

        protected static string[] Cells => Inventory.GetInventoryContents().Select(c => c.ItemId).ToArray();

        protected static string L(string key) => Localisation.GetString(key);
    }
}
