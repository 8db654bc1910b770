/*
 * Checks saving and loading through the menu: a new game, writing a slot and the autosave, loading
 * a slot, a round trip across Restart, and which stored versions are read back. Go walks through a
 * door, waits for the scene to settle and can save into a slot, leaving the menu open for the next
 * button. Saves flattens every save into one ordered string so two runs can be compared as text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Example;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests : Play
    {
        /// <summary>Goes through the door if any, then saves in the slot if any from the menu, which stays open.</summary>
        void Go(string door, string scene, int slot = 0)
        {
            if (door != null) ClickOn(door);
            // A null scene means the current one, so then this only waits for loading to end.
            Assert.True(RunUntil(() => EngineHost.ActiveScene == (scene ?? EngineHost.ActiveScene) && !Ui.LevelLoading));
            EngineHost.Run(1f);
            if (slot == 0) return;
            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("SaveButton");
            EngineHost.PressButton("SaveSlot" + slot);
            EngineHost.Run(1f);
        }

        /// <summary>Every field of every save; empty inventory cells are not stored, so they are left out.</summary>
        static string Saves()
        {
            static string J(object o) => JsonUtility.ToJson(o);
            // Pairs are ordered by key so dictionary order cannot change the text; a null
            // dictionary gives an empty string.
            static string D<T>(Dictionary<string, T> d) => d == null ? "" : string.Join(",", d.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
            // Saves are ordered by name and scenes by key, so the same data always gives the same
            // string.
            return string.Join("\n", GameManager.SaveSystem.GetSavesList().OrderBy(s => s.Name).Select(s => string.Join(" ",
                s.Name, s.Date.ToString(CultureInfo.InvariantCulture), s.LastScene, J(s.LastPosition), J(s.LastScale), s.PlayerAnimatorStateHash,
                string.Join(",", s.Inventory.Where(c => c.Item != "").Select(c => $"{c.Cell}:{c.Item}x{c.Count}")),
                string.Join(";", s.Scenes.OrderBy(p => p.Key).SelectMany(p => p.Value.Select(v => string.Join(" ", p.Key, v.Name, v.Enabled,
                    J(v.Position), J(v.Rotation), J(v.Scale), D(v.Integers), D(v.Bools), D(v.Strings))))))));
        }

        [Fact]
        public void NewGame_EmptiesAutosaveAndStartsMainSceneWithStartingInventory()
        {
            Start();
            ClickOn("Stick");
            EngineHost.Run(4f);
            // Taking the stick and saving in the cellar leave state that New game must undo; the
            // set trigger checks that the animator is reset too.
            Go("CellarDoor", World.CellarScene, 1);
            Player.Animator.SetTrigger("StartWarmUpHands");

            EngineHost.PressButton("NewGameButton");

            Assert.True(RunUntil(() => EngineHost.ActiveScene == World.MainScene && !Ui.LevelLoading));
            Assert.False(Ui.MainMenu);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(GameManager.SaveSystem.Autosave.Scenes);
            Assert.Null(GameManager.SaveSystem.LatestSave);
            Assert.Equal(new[] { "01_Kit_DemoNote", "" }, Cells.Take(2));
            Assert.True(Find("Stick").activeSelf);
            Assert.True(Player.Animator.GetCurrentAnimatorStateInfo(0).IsName("idle"));
            Assert.False(Player.Animator.IsTriggerSet("StartWarmUpHands"));
            PointAt(Find("LoadingDoor"));
            Assert.Equal(L("LoadingDoor_Close"), Text("DescriptionName"));
        }

        [Fact]
        public void Save_WritesSlotAsJsonAndLabelsItWhileSceneChangesAutosave()
        {
            Start();
            Go("CellarDoor", World.CellarScene, 2);

            var autosave = GameManager.SaveSystem.Autosave;
            // The autosave and slot 2 labels carry their save dates, while slot 1 stays empty.
            Assert.Equal($"Autosave\n<size=4>({autosave.Date})</size>", Text("SaveSlot0Label"));
            var slot = GameManager.SaveSystem.GetSavesList().Single(s => s.Name == "2");
            Assert.Equal($"Save file 2\n<size=4>({slot.Date})</size>", Text("SaveSlot2Label"));
            Assert.Equal("---- Empty ----", Text("SaveSlot1Label"));
            // The save list in PlayerPrefs joins keys with '|'; the trim allows separators at
            // either end.
            Assert.Equal("savefile_autosave|savefile_2", PlayerPrefs.GetString("saves").Trim('|'));

            // Slot 2's JSON holds the version, the cellar scene, position and scale as JSON
            // strings, the inventory, and one entry per visited scene in visit order.
            var json = JsonDocument.Parse(PlayerPrefs.GetString("savefile_2")).RootElement;
            Assert.Equal("1|3|12", json.GetProperty("version").GetString());
            Assert.Equal(World.CellarScene, json.GetProperty("lastScene").GetString());
            Assert.Equal(new Vector3(6, -2, 0), JsonUtility.FromJson<Vector3>(json.GetProperty("lastPos").GetString()));
            Assert.Equal(new Vector3(-1, 1, 1), JsonUtility.FromJson<Vector3>(json.GetProperty("lastScale").GetString()));
            Assert.Equal("01_Kit_DemoNote", json.GetProperty("inventoryData")[0].GetProperty("name").GetString());
            Assert.Equal(new[] { World.MainScene, World.CellarScene },
                json.GetProperty("data").EnumerateArray().Select(s => s.GetProperty("sceneName").GetString()));
            // The main scene's stone is saved with its stack of 2 as its first integer, since none
            // was taken.
            Assert.Contains(json.GetProperty("data")[0].GetProperty("sceneItemData").EnumerateArray(),
                o => o.GetProperty("name").GetString() == "Stone" && o.GetProperty("ints")[0].GetProperty("data").GetInt32() == 2);
        }

        [Fact]
        public void Load_SlotBringsBackSceneObjectsInventoryAndPlayer()
        {
            Start();
            // The stone is taken before the slot 1 save and the stick only after it, so loading
            // must bring the stick back.
            ClickOn("Stone");
            EngineHost.Run(4f);
            Go("CellarDoor", World.CellarScene, 1);
            EngineHost.Key(KeyCode.Escape);
            Go("KitchenDoor", World.MainScene);
            ClickOn("Stick");
            EngineHost.Run(4f);
            Go("CellarDoor", World.CellarScene);
            Go("KitchenDoor", World.MainScene);

            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("LoadButton");
            // Loading closes the menu and returns to the saved cellar with the saved position,
            // scale and inventory.
            EngineHost.PressButton("LoadSlot1");

            Assert.False(Ui.MainMenu);
            Assert.True(RunUntil(() => EngineHost.ActiveScene == World.CellarScene && !Ui.LevelLoading));
            Assert.Equal(new Vector3(6, -2, 0), Player.transform.position);
            Assert.Equal(new Vector3(-1, 1, 1), Player.transform.localScale);
            Assert.Equal(new[] { "01_Kit_DemoNote", "02_Kit_Stone", "" }, Cells.Take(3));
            ClickOn("KitchenDoor");
            Assert.True(RunUntil(() => EngineHost.ActiveScene == World.MainScene && !Ui.LevelLoading));
            Assert.True(Find("Stick").activeSelf);
            // The main scene comes from the slot too, not from the later visits: the stick is
            // shown and the stone stack is 1.
            Assert.Equal(1, Find("Stone").GetComponent<ItemInteractive>().HowMany);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void Save_RoundTripKeepsSlotAndAutosaveOfEverySceneAfterRestart()
        {
            Start();
            ClickOn("Stone");
            EngineHost.Run(4f);
            Go("CellarDoor", World.CellarScene);
            // A level of the test's own adds an object whose SaveableItem stores its sprite
            // colour.
            EnterLevel("Tinted", () =>
            {
                var tint = World.Obj("Tint", null, 1, 1);
                tint.AddComponent<SpriteRenderer>().color = new Color(1, 0.5f, 0, 1);
                EngineHost.Set(tint.AddComponent<SaveableItem>(), "_restoreColor", true);
            });
            Go(null, null, 3);
            var saved = Saves();

            Restart();

            // Every save, slot and autosave, reads back the same after Restart; the colour is
            // stored as hex, with the stone's scene stack and the inventory entry.
            Assert.Equal(saved, Saves());
            Assert.Contains("Tinted Tint True", saved);
            Assert.Contains("SpriteRenderer=#FF7F00FF", saved);
            Assert.Contains("Stone True", saved);
            Assert.Contains("HowMany=1", saved);
            Assert.Contains("1:02_Kit_Stonex1", saved);
        }

        /// <summary>
        /// By these cases a save is skipped when its first version part is lower, or equal with a
        /// lower second part; the third part does not matter, and newer versions are read.
        /// </summary>
        [Theory]
        [InlineData("2|0|0", "", true)]
        [InlineData("1|4|0", "", true)]
        [InlineData("1|3|0", "", true)]
        [InlineData("1|2|99", "", false)]
        [InlineData("0|9|9", "", false)]
        [InlineData("1|3|12", "savefile_lost|", true)]
        public void Load_AfterRestartReadsSavesBackSkippingOnlyOlderVersions(string version, string listedBefore, bool read)
        {
            Start();
            Go("CellarDoor", World.CellarScene, 1);
            // Rewrites the version stored in slot 1 before the restart reads it.
            PlayerPrefs.SetString("savefile_1", PlayerPrefs.GetString("savefile_1").Replace("1|3|12", version));
            // A listed key with no stored save must not stop slot 1 from being read.
            PlayerPrefs.SetString("saves", listedBefore + PlayerPrefs.GetString("saves"));

            Restart();
            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("LoadButton");

            Assert.Equal(read, Text("LoadSlot1Label").StartsWith("Save file 1"));
        }
    }
}
