/*
 * Walks the player through doors between the main and cellar scenes. Each trip clicks a scene edge
 * or a door, fades out, loads the other scene and places the player and camera at the spawn for
 * the scene just left. GoThrough clicks a door and waits until the target scene is active and
 * loading has ended. The loading door is checked against a manual save made in the cellar, and the
 * autosave is edited before a first visit to check that an object disabled there arrives hidden.
 */
using System.Linq;
using System.Threading;
using Example;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DoorTests : Play
    {
        /// <summary>
        /// Waits for both the scene switch and the end of loading, then runs one more second before
        /// the caller asserts.
        /// </summary>
        void GoThrough(string door, string scene)
        {
            ClickOn(door);
            Assert.True(RunUntil(() => EngineHost.ActiveScene == scene && !Ui.LevelLoading));
            EngineHost.Run(1f);
        }

        [Fact]
        public void Doors_ClickWalksToDoorFadesAndPlacesPlayerAtSpawnForSceneLeft()
        {
            Start();
            // The player starts at (0,-2). Picking up the stone first lets the return trip check
            // its HowMany of 1 after the reload.
            Assert.Equal(new Vector3(0, -2, 0), Player.transform.position);
            ClickOn("Stone");
            EngineHost.Run(4f);

            // A click near the left edge sets the walk target to (-8,-2).
            var edge = World.ScreenPoint(new Vector2(-7.7f, -1.7f));
            EngineHost.Click(edge.x, edge.y);
            Assert.Equal(new Vector2(-8, -2), Player.TargetPos);
            // The fade passes 0.8 while the main scene is still active, so fading happens before
            // the switch.
            Assert.True(RunUntil(() => Ui.Fade.Alpha > 0.8f));
            Assert.Equal(World.MainScene, EngineHost.ActiveScene);
            Assert.True(RunUntil(() => EngineHost.ActiveScene == World.CellarScene && !Ui.LevelLoading));
            // Coming from the main scene, the player lands at (6,-2) with the camera four units
            // higher at z -10, and the autosave now holds the main scene.
            Assert.Equal(new Vector3(6, -2, 0), Player.transform.position);
            Assert.Equal(new Vector3(6, 2, -10), Camera.main.transform.position);
            Assert.True(GameManager.SaveSystem.Autosave.Scenes.ContainsKey(World.MainScene));

            GoThrough("KitchenDoor", World.MainScene);
            // Back through the kitchen door, the player spawns at (-7,-2) and the fade is fully
            // cleared.
            Assert.Equal(new Vector3(-7, -2, 0), Player.transform.position);
            Assert.Equal(new Vector3(-7, 2, -10), Camera.main.transform.position);
            Assert.Equal(1, Find("Stone").GetComponent<ItemInteractive>().HowMany);
            Assert.Equal(0f, Ui.Fade.Alpha);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void Doors_LoadingDoorContinuesLatestSaveUnlessMadeInMainScene()
        {
            Start();
            // Before any save, the door is described as closed.
            PointAt(Find("LoadingDoor"));
            Assert.Equal(L("LoadingDoor_Close"), Text("DescriptionName"));
            GoThrough("LoadingDoor", World.CellarScene);
            var ground = World.ScreenPoint(new Vector3(2, -3));
            EngineHost.Click(ground.x, ground.y);
            EngineHost.Run(3f);
            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("SaveButton");
            Thread.Sleep(1000); // save dates are stored to the second: the slot must be the latest
            EngineHost.PressButton("SaveSlot1");
            EngineHost.Run(1f);
            EngineHost.Key(KeyCode.Escape);

            // After a restart the door shows as open with the save's date as its text and leads to
            // the saved position (2,-3).
            Restart();
            var date = GameManager.SaveSystem.GetSavesList().Single(s => s.Name == "1").Date.ToString();
            PointAt(Find("LoadingDoor"));
            Assert.Equal((L("LoadingDoor_Open"), date), (Text("DescriptionName"), Text("DescriptionText")));
            GoThrough("LoadingDoor", World.CellarScene);
            Assert.Equal(new Vector3(2, -3, 0), Player.transform.position);

            // After a trip to the main scene through the kitchen door, the loading door places the
            // player at the cellar spawn, not at the saved spot.
            GoThrough("KitchenDoor", World.MainScene);
            GoThrough("LoadingDoor", World.CellarScene);
            Assert.Equal(new Vector3(6, -2, 0), Player.transform.position);
        }

        [Fact]
        public void Doors_ObjectDisabledInAutosaveBeforeItsSceneIsVisitedComesUpHidden()
        {
            Start();
            // KitchenDoor is switched off in the cellar's autosave before the cellar has been
            // visited. On arrival it must be inactive with no event left running.
            GameManager.SaveSystem.ModifyAutoSave(World.CellarScene, "KitchenDoor", false);

            GoThrough("CellarDoor", World.CellarScene);

            Assert.False(Find("KitchenDoor").activeSelf);
            Assert.False(Ui.EventInProgress);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
