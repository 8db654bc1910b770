/*
 * Builds a test level with an animated NPC, a lamp, a guard item and several scenarios, then runs
 * those scenarios frame by frame and checks the bubble text, camera, fade, inventory, sounds,
 * saves and scene changes at set times. Each scenario is a GameObject whose timed actions are
 * child objects made by Act, with serialized fields filled through EngineHost.Set. Level must run
 * first, because Cut finds scenarios by the names given inside the EnterLevel callback. Listen
 * advances the engine one step at a time and records each new bubble line.
 */
using System.Collections.Generic;
using System.Linq;
using LostInBardo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.World;

namespace Tests
{
    /// <summary>Builds scenarios for test levels and listens to the player's bubble.</summary>
    public abstract class Scenes : Play
    {
        /// <summary>
        /// Each action goes on its own child of the scenario, named after the action type. Start
        /// and duration are in seconds: a talk of duration 1 is shown at 0.6 s and gone by 1.2 s.
        /// </summary>
        protected static T Act<T>(Scenario s, float start, float duration = 0, GameObject actor = null, params (string field, object value)[] set) where T : EventAction
        {
            var a = Obj(typeof(T).Name, s.transform).AddComponent<T>();
            a.StartTime = start;
            a.Duration = duration;
            a.Actor = actor;
            return With(a, set);
        }

        /// <summary>Sets serialized fields, as the editor does.</summary>
        protected static T With<T>(T target, params (string field, object value)[] set)
        {
            // Pairs are applied in the order given, so a later pair for the same field overwrites
            // an earlier one.
            foreach (var (f, v) in set) EngineHost.Set(target, f, v);
            return target;
        }

        protected static Scenario Scene(string name) => Obj(name).AddComponent<Scenario>();

        /// <summary>A scenario where the player says the line for a second from its start.</summary>
        protected static Scenario Says(string key)
        {
            var s = Scene(key);
            Act<CharacterTalkEvent>(s, 0, 1, null, ("_talk", key));
            return s;
        }

        protected static ScenarioState State(string name, Scenario scenario = null, string next = null)
        {
            var s = ScriptableObject.CreateInstance<ScenarioState>();
            s.Name = name;
            s.Scenario = scenario;
            // The transition flag is set only when a next name is passed, so State("First") leaves
            // the next state unset.
            s.SetNextState = next != null;
            s.SetNextStateTo = next;
            return s;
        }

        /// <summary>The lines the bubble shows over the next seconds, in turn.</summary>
        protected static List<string> Listen(float seconds)
        {
            var heard = new List<string>();
            var last = "";
            // Runs ceil(seconds / StepSeconds) frames. A line is recorded only when it differs
            // from the previous frame and is not empty. The frames "", "A", "A", "", "A" therefore
            // give ["A", "A"]: a line held over many frames counts once, but it counts again after
            // a blank gap.
            for (var t = 0f; t < seconds; t += EngineHost.StepSeconds)
            {
                EngineHost.Frame();
                if (Said != last && Said != "") heard.Add(Said);
                last = Said;
            }
            return heard;
        }
    }

    public class ScenarioTests : Scenes
    {
        void Level()
        {
            Start();
            // Every object and scenario is created inside this callback, so it exists once the
            // level is entered.
            EnterLevel("Stage", () =>
            {
                var npc = Obj("Npc", null, 4, -1);
                var wave = ScriptableObject.CreateInstance<StartScenarioState>();
                // The Wave trigger moves Idle into Waving. That state's StartScenarioState is
                // given the Leave scenario further down, so the anim event at 3 s ends with the
                // cellar door.
                npc.AddComponent<Animator>().runtimeAnimatorController = Controller(new[] { "Idle" }, new[] { "Wave" }, new[] { "Talking" })
                    .AddState("Waving", wave).AddTransition("Idle", "Waving", "Wave");
                var lamp = Obj("Lamp");
                var guard = Item<StateItem>("Guard", "11_Guard", -6, 1);
                // First has no scenario; Second plays the player's OnTaken_2 line for one second.
                EngineHost.Set(guard, "_scenarioStates", new List<ScenarioState> { State("First"), State("Second", Says("OnTaken_2")) });

                var s = Scene("Cutscene");
                // The NPC, not the player, speaks this line in red instead of the default colour.
                Act<CharacterTalkEvent>(s, 0, 1, npc, ("_talk", "OnTaken_1"), ("_playerTalk", false), ("_defaultColor", false), ("_color", Color.red));
                Act<CameraTargetControl>(s, 0, 1, npc, ("_targetActorInstedOfPlayerAtStart", true), ("_targetPlayerInTheEnd", true));
                Act<FadeEvent>(s, 0, 2);
                Act<PlayFxEvent>(s, 0, 1, null, ("_locator", npc), ("_fx", EngineHost.Prefab(() => Obj("Sparks").AddComponent<ParticleSystem>())));
                Act<InventoryControl>(s, 0, 0, null, ("_inventoryAction", InventoryAction.Hide));
                Act<ToggleObjectAction>(s, 0, 0, lamp, ("_toggle", true));
                Act<PlaySoundEvent>(s, 0, 0, null, ("_audioClipName", "PageOpen"));
                Act<ModifySavedObjectAction>(s, 0, 0, null, ("_sceneName", "Attic"), ("_objName", "Box"));
                Act<ToggleInteraction>(s, 1, 0, null, ("_enableInteraction", true));
                Act<InventoryControl>(s, 1, 0, null, ("_inventoryAction", InventoryAction.Clear));
                Act<InventoryControl>(s, 1, 0, null, ("_inventoryAction", InventoryAction.Show));
                Act<GiveItemEvent>(s, 1, 0, null, ("_itemId", "03_Kit_Stick"));
                // Fires at 1.5 s, so the guard's line falls inside the Listen window from 1.2 s to
                // 2.0 s in the first test.
                Act<SetScenarioStateAction>(s, 1.5f, 0, guard.gameObject, ("_setNextStateTo", "Second"), ("_executeImmediately", true));
                Act<CharacterAnimEvent>(s, 3, 0, npc, ("_triggerOnStart", "Wave"), ("_changeDirection", true));
                var leave = Scene("Leave");
                EngineHost.Set(wave, "_scenario", leave);
                Act<EnterTheDoorEvent>(leave, 0, 0, null, ("_levelName", CellarScene));

                var walk = Scene("Walk");
                // The move has zero duration, but the talk at 0.05 s is not shown until the player
                // arrives, so the move holds the timeline.
                Act<CharacterMoveEvent>(walk, 0, 0, null, ("_targetPosition", Obj("Spot", null, -3, -2).transform), ("_changeDirection", true), ("_lookingRight", true));
                // Lasts 5 s, so only the click in the test ends it early.
                Act<CharacterTalkEvent>(walk, 0.05f, 5, null, ("_talk", "OnTaken_2"));
                Act<PlaySoundEvent>(walk, 3, 0, null, ("_audioClipName", "PageClose"));
                var halt = Scene("Halt");
                Act<CharacterMoveEvent>(halt, 0, 0, null, ("_makePlayerStop", true));
                // After one second the game resets to the main scene with the starting inventory.
                Act<ResetGameEvent>(halt, 1);
            });
        }

        static Scenario Cut(string name) => Find(name).GetComponent<Scenario>();

        [Fact]
        public void Scenarios_ExecutePlaysEachActionOnItsTimeThenCallsBack()
        {
            Level();
            var npc = Find("Npc").GetComponent<Animator>();
            var done = false;
            Cut("Cutscene").Execute(() => done = true);
            // At 0.6 s every action that starts at time 0 is active.
            EngineHost.Run(0.6f);
            Assert.True(Ui.EventInProgress);
            Assert.Equal(L("OnTaken_1"), Said);
            Assert.Equal(Color.red, Find("MainBubble").GetComponent<Text>().color);
            Assert.True(npc.GetBool("Talking"));
            Assert.Equal(new Vector2(4, 3), (Vector2)Camera.main.transform.position);
            Assert.Equal(1f, Ui.Fade.Alpha);
            Assert.True(npc.GetComponentInChildren<ParticleSystem>().isPlaying);
            var inventory = Find("InventoryPanel").GetComponent<Animator>();
            Assert.True(inventory.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
            Assert.False(Find("Lamp").activeSelf);
            Assert.Contains(EngineHost.SoundsPlayed, p => p.clip == "sfx_page_open");
            Assert.False(GameManager.SaveSystem.Autosave.Scenes["Attic"].Single(v => v.Name == "Box").Enabled);

            // At 1.2 s the one-second actions have ended and the actions at 1 s have fired.
            EngineHost.Run(0.6f);
            Assert.False(Ui.EventInProgress);
            Assert.False(npc.GetBool("Talking"));
            Assert.Equal(new Vector2(0, 2), (Vector2)Camera.main.transform.position);
            Assert.Equal(0, npc.transform.childCount);
            Assert.Equal("03_Kit_Stick", Hand);
            // Clear empties every cell, while Give still puts the kit stick in the hand.
            Assert.All(Cells, c => Assert.Equal("", c));
            Assert.True(inventory.GetCurrentAnimatorStateInfo(0).IsName("Shown"));

            Assert.Equal(new[] { L("OnTaken_2") }, Listen(0.8f));
            Assert.Equal("Second", Find("Guard").GetComponent<StateItem>().NextState.Name);
            Assert.True(Ui.Fade.Alpha < 1);
            // At 2.7 s the two-second fade is over, but the scenario waits for its action at 3 s,
            // so the callback comes within one more second.
            EngineHost.Run(0.7f);
            Assert.True(Ui.EventInProgress);
            Assert.True(RunUntil(() => done, 1));
            // The anim event's direction change turns the player, and the scale is flipped to -1.
            Assert.Equal(-1f, Player.transform.localScale.x);
            EngineHost.Run(0.3f);
            // Wave leads to Waving, which starts Leave; its door event loads the cellar while the
            // event flag stays set.
            Assert.True(Ui.LevelLoading && Ui.EventInProgress);
            Assert.True(RunUntil(() => EngineHost.ActiveScene == CellarScene && !Ui.LevelLoading));
            Assert.False(Ui.EventInProgress);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void Scenarios_MoveHoldsTheTimelineAndAClickJumpsPastTheTalk()
        {
            Level();
            var done = false;
            Cut("Walk").Execute(() => done = true);
            // The player is still walking, so the talk has not begun.
            EngineHost.Run(0.5f);
            Assert.Equal("", Said);
            Assert.True(RunUntil(() => Said == L("OnTaken_2")));
            Assert.True(Player.Animator.GetBool("Talking"));
            Assert.Equal(new Vector2(-3, -2), (Vector2)Player.transform.position);
            Assert.Equal(1f, Player.transform.localScale.x);
            // This click skips the rest of the five-second talk. The scenario finishes within 0.2
            // s, and the sound set at 3 s has still played.
            EngineHost.Click(640, 100);
            Assert.True(RunUntil(() => done, 0.2f));
            Assert.Contains(EngineHost.SoundsPlayed, p => p.clip == "sfx_page_close");
            EngineHost.Run(0.1f);
            Assert.Equal("", Said);
            Assert.False(Player.Animator.GetBool("Talking"));

            var far = ScreenPoint(new Vector3(8, -2));
            // Starts a long walk so that Halt has something to stop.
            EngineHost.Click(far.x, far.y);
            EngineHost.Run(0.5f);
            Assert.False(Player.TargetReached);
            Cut("Halt").Execute();
            var at = Player.transform.position;
            EngineHost.Run(0.5f);
            Assert.True(Player.TargetReached);
            // The position does not change after the stop, even though the target was far away.
            Assert.Equal(at, Player.transform.position);
            Assert.True(RunUntil(() => EngineHost.ActiveScene == MainScene && !Ui.LevelLoading));
            Assert.Equal("01_Kit_DemoNote", Cells[0]);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
