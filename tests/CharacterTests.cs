/*
 * Builds a yard with five characters and a stack of coins, then drives each character with clicks
 * and held items and compares the lines gathered by Listen. Level starts the game, enters the yard
 * and leaves three stones in cell 2, a stick in cell 3 and the sling in cell 4. A test picks one
 * up with ClickCell before clicking a character. The guard runs states switched by given items,
 * its click order and a variable. The duck shows only for its dialog, and the hen answers three
 * kinds of item and keeps its egg across a scene switch. Willard and the cook answer with fixed
 * scenarios.
 */
using System.Collections.Generic;
using System.Linq;
using LostInBardo;
using UnityEngine;
using Xunit;
using static Example.World;

namespace Tests
{
    public class CharacterTests : Scenes
    {
        /// <summary>
        /// The guard says this before whatever state runs, so every expected guard sequence starts
        /// with it.
        /// </summary>
        const string Welcome = "OnTaken_1";

        /// <summary>A yard with the guard, the duck, the hen, Willard and the cook; stones, sticks and the sling taken into cells 2, 3, 4.</summary>
        void Level()
        {
            Start();
            EnterLevel("Yard", () =>
            {
                Item<ItemInteractive>("Stones", "02_Kit_Stone", -6, 3, true).HowMany = 3;
                Item<ItemInteractive>("Sticks", "03_Kit_Stick", -4, 3, true);
                Item<ItemInteractive>("Sling", "04_Kit_Sling", -2, 3, true);
                var (stone, stick, sling) = (Template("02_Kit_Stone"), Template("03_Kit_Stick"), Template("04_Kit_Sling"));

                var guard = Item<StateItem>("Guard", "11_Guard", -6, 0);
                // In Ask, handing over a stone jumps to Thanks, and the true remove flag takes the
                // stone (the count drops from 3 to 2). A plain click runs Check instead.
                var ask = State("Ask");
                (ask.StatesOnItemsKeys, ask.StatesOnItemsValues, ask.StatesOnItemsRemove) = (new List<BaseItem> { stone }, new List<string> { "Thanks" }, new List<bool> { true });
                (ask.DoExecuteStateOnClick, ask.ExecuteStateOnClick) = (true, "Check");
                // Thanks sets paid to 1 and runs its next state immediately, so one gift says
                // thanks and then Bye's line in the same click.
                var thanks = State("Thanks", Says("02_Kit_Stone_OnTaken_1"), "Check");
                (thanks.SetVariable, thanks.VariableName, thanks.VariableValue, thanks.ExecuteNextStateImmediately) = (true, "paid", 1, true);
                // Check follows paid: 1 goes to Bye and any other value to Nag. When the variable
                // cannot be found, as in the theory's third case, Check says its own line.
                var check = ScriptableObject.CreateInstance<ConditionalState>();
                (check.Name, check.Scenario, check.VarName, check.VarCondition, check.ConditionTrueState, check.ConditionFalseState) =
                    ("Check", Says("ItemMax_1"), "paid", 1, "Bye", "Nag");
                With(guard, ("_welcomeScenario", Says(Welcome)), ("_scenarioStates", new List<ScenarioState>
                    { State("Hello", Says("OnTaken_2"), "Ask"), ask, thanks, check, State("Nag", Says("02_Kit_Stone_OnTaken_2")), State("Bye", Says("ItemMax_2")) }));
                (guard.VarNames, guard.Vars) = (new List<string> { "paid" }, new List<int> { 0 });

                var duck = Item<DialogItem>("Duck", "12_Duck", -3, 0);
                Boxes(duck.gameObject, Box("Duckworth_Name"), Box("Duckworth_Discription"));
                duck.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controller(new[] { "Idle", "Dialog", "HIDE_NPC" }, new[] { "Start", "Exit", "DialogStart" }, new string[0])
                    .AddTransition("Idle", "Dialog", "DialogStart").AddTransition("Dialog", "HIDE_NPC", "Exit");
                // CancelInteraction here keeps the duck hidden on later clicks, which say only the
                // welcome and this line.
                var gone = State("Gone", Says("CantGetFromBoiler_1"));
                gone.CancelInteraction = true;
                With(duck, ("_welcomeScenario", Says("ClearBoiler_1")), ("_scenarioStates", new List<ScenarioState> { State("Talk", Says("ClearBoiler_2"), "Gone"), gone }));

                var hen = Item<KuritoNPC>("Hen", "13_Hen", 0, 0);
                // EggPlanted is the animator bool that the egg test reads.
                hen.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controller(new[] { "Idle" }, new string[0], new[] { "EggPlanted" });
                Boxes(hen.gameObject, Box("SaySomethingAboutItem"), Box("ChickWithEgg"), Box("DragonExamine"), Box("DragonDescription"));
                // Built as prefabs so the hen can spawn them. The egg's clone is found later as
                // Egg(Clone).
                var none = EngineHost.Prefab(() => Item<ItemInteractive>("None", "none", 0, 0));
                var egg = EngineHost.Prefab(() => Obj("Egg").AddComponent<BoxCollider2D>().gameObject);
                // The stone is Wheat, the stick PepperedWheat and the sling Pepper, so cells 2, 3
                // and 4 hand the hen those three, each answered by its own line.
                With(hen, ("Wheat", stone), ("PepperedWheat", stick), ("Pepper", sling), ("EmptyBottle", none), ("BottleWine", none), ("Plate", none),
                    ("PlaceWheat", Says("Inventory_is_Full_2")), ("PlacePepperedWheat", Says("CantGetFromBoiler_2")), ("GivePepper", Says("CantTakeIt_2")),
                    ("EggPrefab", egg), ("EggLocator", Obj("EggSpot", hen.transform, 0, -0.5f).transform));
                (hen.OnNoEggClick, hen.OnEggClick) = (Says("Inventory_is_Full_1"), Says("CantTakeIt_1"));

                var willard = Item<Willard>("Willard", "14_Willard", 3, 0);
                (willard.BottleWithBoiledBeet, willard.BottleOldWine) = (stick, stone);
                // The first two lines play on the first two plain clicks, and the third plays when
                // the stone is handed over.
                With(willard, ("Scenarios", new List<Scenario> { Says("SomethingNotReady_1"), Says("SomethingNotReady_2"), Says("SomethingNotReadyExamine_1") }));
                Item<CookNPC>("Cook", "15_Cook", 6, 0);
                // A stack of two whose count after one pickup must survive leaving the scene.
                var coins = Item<StateItem>("Coins", "04_Kit_Sling", 8, 3, true);
                coins.HowMany = 2;
                With(coins, ("_scenarioStates", new List<ScenarioState> { State("Idle") }));
            });
            foreach (var name in new[] { "Stones", "Stones", "Stones", "Sticks", "Sling" }) ClickOn(name);
        }

        /// <summary>
        /// Localises each key in order, for comparison with what Listen collected.
        /// </summary>
        static string[] Lines(params string[] keys) => keys.Select(L).ToArray();

        [Fact]
        public void Characters_StateItemWelcomesThenRunsStatesSwitchedByItemsClicksAndVariables()
        {
            Level();
            // The first click says Hello's line, and Hello moves the guard to Ask.
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, "OnTaken_2"), Listen(3));
            // An empty-handed click in Ask runs Check while paid is still 0, giving Nag's line.
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, "02_Kit_Stone_OnTaken_2"), Listen(3));
            // The stone gift gives Thanks' line and then Bye's, and one stone of three is taken.
            ClickCell(2);
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, "02_Kit_Stone_OnTaken_1", "ItemMax_2"), Listen(4));
            Assert.Equal(2, Ui.CurrentlyDraggedCount);
            // With paid now 1, a further click repeats Bye's line.
            ClickCell(2);
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, "ItemMax_2"), Listen(3));

            // StateRename receives the old name and must update references to it, so Ask's item
            // mapping now names Paid.
            var guard = Find("Guard").GetComponent<StateItem>();
            var thanks = guard.ScenarioStates[2];
            thanks.Name = "Paid";
            Assert.True(guard.StateRename(thanks, "Thanks"));
            Assert.Equal("Paid", guard.ScenarioStates[1].StatesOnItemsValues[0]);
            // The checks that follow show Check still reaching the renamed states: Farewell when
            // paid is 1 and Grumble when it is 0.
            foreach (var (state, name) in new[] { (guard.ScenarioStates[4], "Grumble"), (guard.ScenarioStates[5], "Farewell") })
            {
                var oldName = state.Name;
                state.Name = name;
                guard.StateRename(state, oldName);
            }
            guard.SetNextState("Check");
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, "ItemMax_2"), Listen(3));
            guard.Vars[0] = 0;
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, "02_Kit_Stone_OnTaken_2"), Listen(3));
            // Removing Hello leaves five names in list order.
            guard.RemoveScenarioState(guard.ScenarioStates[0]);
            Assert.Equal(new[] { "Ask", "Paid", "Check", "Grumble", "Farewell" }, guard.StatesNames);
            guard.SetNextState("Grumble");
            Assert.Equal("Grumble", guard.NextState.Name);
            Assert.Empty(EngineHost.Errors);
        }

        [Theory]
        [InlineData("paid", 1, "ItemMax_2")]
        [InlineData("paid", 0, "02_Kit_Stone_OnTaken_2")]
        [InlineData("owed", 1, "ItemMax_1")]
        public void StateItem_ConditionalStateGoesByItsVariableOrRunsItselfWhenUnknown(string name, int value, string key)
        {
            Level();
            var guard = Find("Guard").GetComponent<StateItem>();
            (guard.VarNames[0], guard.Vars[0]) = (name, value);
            // From Ask, one empty-handed click runs Check, so the condition alone decides the
            // line.
            guard.SetNextState("Ask");
            ClickOn("Guard");
            Assert.Equal(Lines(Welcome, key), Listen(3));
        }

        [Fact]
        public void Characters_DialogItemShowsForItsDialogThenACancellingStateHidesIt()
        {
            Level();
            var duck = Find("Duck").GetComponent<DialogItem>();
            // Hidden before any click. It is shown and described while its dialog runs, then
            // hidden again with an empty description.
            Assert.True(duck.IsHidden);
            ClickOn(duck.gameObject);
            Assert.False(duck.IsHidden);
            Assert.Equal(L("Duckworth_Discription_1"), duck.Item_description_Override);
            Assert.Equal(Lines("ClearBoiler_1", "ClearBoiler_2"), Listen(4));
            Assert.True(duck.IsHidden);
            Assert.Equal("", duck.Item_description_Override);
            // Talk led to Gone, so a second visit says Gone's line and the duck stays hidden.
            ClickOn(duck.gameObject);
            Assert.Equal(Lines("ClearBoiler_1", "CantGetFromBoiler_1"), Listen(3));
            Assert.True(duck.IsHidden);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void Characters_KuritoLaysAnEggOnWheatAndItAndAStateItemsStackKeepAcrossVisits()
        {
            Level();
            var hen = Find("Hen").GetComponent<KuritoNPC>();
            // With no egg and an empty hand, the hen says OnNoEggClick's line.
            ClickOn("Hen");
            Assert.Equal(Lines("Inventory_is_Full_1"), Listen(1.5f));
            // Giving wheat says PlaceWheat's line, takes one stone and lays an egg under EggSpot
            // with its collider off and EggPlanted set.
            ClickCell(2);
            ClickOn("Hen");
            Assert.Equal(Lines("Inventory_is_Full_2"), Listen(1.5f));
            Assert.Equal(2, Ui.CurrentlyDraggedCount);
            ClickCell(2);
            var egg = Find("Egg(Clone)");
            Assert.Equal("EggSpot", egg.transform.parent.name);
            Assert.False(egg.GetComponent<Collider2D>().enabled);
            Assert.True(hen.GetComponent<Animator>().GetBool("EggPlanted"));
            // These two methods switch the spawned egg's collider directly.
            hen.EggColliderEnable();
            Assert.True(egg.GetComponent<Collider2D>().enabled);
            hen.EggColliderDisable();
            Assert.False(egg.GetComponent<Collider2D>().enabled);

            ClickOn("Hen", 1);
            Assert.Equal(Lines("ChickWithEgg_1"), Listen(3.5f));
            // Once an egg is laid, an empty hand gets OnEggClick's line and a second wheat is
            // refused.
            ClickOn("Hen");
            Assert.Equal(Lines("CantTakeIt_1"), Listen(1.5f));
            ClickCell(2);
            ClickOn("Hen");
            Assert.Equal(Lines("I_Cant_Do_It_1"), Listen(3.5f));
            ClickCell(2);
            // The sling, set as Pepper, gets GivePepper's line.
            ClickCell(4);
            ClickOn("Hen");
            Assert.Equal(Lines("CantTakeIt_2"), Listen(1.5f));
            ClickCell(4);
            // The stick, set as PepperedWheat, sets the hen's description while its line plays and
            // clears it afterwards.
            ClickCell(3);
            ClickOn("Hen");
            Assert.Equal(L("DragonDescription_1"), hen.Item_description_Override);
            Assert.Equal(Lines("CantGetFromBoiler_2"), Listen(1.5f));
            Assert.Equal("", hen.Item_description_Override);
            Assert.Equal("ChickWithEgg", hen.ExamineStringBox);
            // Takes one coin, so the stack of two becomes one.
            ClickOn("Coins");

            // After the cellar round trip the egg, the hen no longer waiting for wheat and the
            // coin count of one must all be back.
            foreach (var level in new[] { CellarScene, "Yard" })
            {
                GameManager.SceneSwitcher.SwitchLevel(level);
                EngineHost.Run(3);
            }
            Assert.NotNull(Find("Egg(Clone)"));
            Assert.False(Find("Hen").GetComponent<KuritoNPC>().WaitingForWheats);
            Assert.Equal(1, Find("Coins").GetComponent<StateItem>().HowMany);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void Characters_WillardTalksOnThenTakesTheWineAndTheCookRefusesItems()
        {
            Level();
            // Plain clicks give the first two scenarios in turn.
            ClickOn("Willard");
            Assert.Equal(Lines("SomethingNotReady_1"), Listen(1.5f));
            ClickOn("Willard");
            Assert.Equal(Lines("SomethingNotReady_2"), Listen(1.5f));
            // The stone, set as old wine, is taken (three down to two) and gets the third line.
            ClickCell(2);
            ClickOn("Willard");
            Assert.Equal(Lines("SomethingNotReadyExamine_1"), Listen(1.5f));
            Assert.Equal(2, Ui.CurrentlyDraggedCount);
            ClickCell(2);
            // The stick gets the second line again.
            ClickCell(3);
            ClickOn("Willard");
            Assert.Equal(Lines("SomethingNotReady_2"), Listen(1.5f));
            ClickCell(3);
            ClickCell(4);
            ClickOn("Willard");
            Assert.Equal(Lines("I_Cant_Do_It_1"), Listen(3.5f));
            // No cell is clicked after Willard's refusal, so the cook is clicked straight after
            // it.
            ClickOn("Cook");
            Assert.Equal(Lines("I_Cant_Do_It_2"), Listen(3.5f));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
