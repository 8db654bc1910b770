/*
 * Checks items in a scene against the player and the inventory: walking by clicks on the ground,
 * hovering and examining, taking one item per click from stacks with a limit per cell, and
 * combining an item in the hand with a cell or a scene item. Most tests use the started main
 * scene, the theories use Level. Said is the main bubble's text, and RunUntil(Said == "") waits
 * for it to clear before the next click.
 */
using System.Linq;
using Example;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ItemTests : Play
    {
        /// <summary>A level with stacks of five stones and sticks that say nothing when taken, and a bush.</summary>
        void Level()
        {
            Start();
            EnterLevel("ItemLevel", () =>
            {
                World.Item<ItemInteractive>("Stones", "02_Kit_Stone", -6, 3, true).HowMany = 5;
                World.Item<ItemInteractive>("Sticks", "03_Kit_Stick", -3, 3, true).HowMany = 5;
                World.Item<ItemInteractive>("Bush", "08_Kit_Bush", 0, 3);
            });
        }

        [Fact]
        public void Walk_ClickOnGroundWalksPlayerThereAndTheCameraFollows()
        {
            Start();
            var target = new Vector2(-5, -3);
            var p = World.ScreenPoint(target);
            // A click on the ground starts the walk at once, with the click effect, the click
            // sound and the sprite's x scale set to -1 for this target.
            EngineHost.Click(p.x, p.y);

            Assert.True(Player.Animator.GetBool("walking"));
            Assert.Equal(-1f, Player.transform.localScale.x);
            Assert.NotNull(Find("ClickEffect(Clone)"));
            Assert.Contains(EngineHost.SoundsPlayed, s => s.clip == "sfx_click");
            Assert.True(RunUntil(() => Player.TargetReached));
            Assert.Equal(target, (Vector2)Player.transform.position);
            Assert.False(Player.Animator.GetBool("walking"));
            Assert.Equal(new Vector2(-5, 1), (Vector2)Camera.main.transform.position);

            var sounds = EngineHost.SoundsPlayed.Count;
            p = World.ScreenPoint(new Vector2(-5, 3));
            // A click at (-5, 3) changes nothing: target, position, effect and sounds stay as they
            // were, so that point is not taken as a walk target.
            EngineHost.Click(p.x, p.y);
            EngineHost.Run(1);
            Assert.Equal(target, Player.TargetPos);
            Assert.Equal(target, (Vector2)Player.transform.position);
            Assert.Null(Find("ClickEffect(Clone)"));
            Assert.Equal(sounds, EngineHost.SoundsPlayed.Count);

            p = World.ScreenPoint(new Vector2(-5, 0));
            // Walking from y -3 up to 0 uses the vertical walk and sets the walking_up trigger.
            EngineHost.Click(p.x, p.y);
            Assert.True(Player.Animator.GetBool("walking_vertical"));
            Assert.True(Player.Animator.IsTriggerSet("walking_up"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void HoverAndExamine_NameDescriptionCursorsAndExamineLinesInTurn()
        {
            Start();
            PointAt(Find("CellarDoor"));
            Assert.Equal(Ui.DoorCursor, EngineHost.Cursor);
            PointAt(Find("Stick"));
            Assert.Equal(L("03_Kit_Stick"), Text("DescriptionName"));
            Assert.Equal(L("03_Kit_Stick_Description"), Text("DescriptionText"));
            Assert.Equal(Ui.MainCursorWithEye, EngineHost.Cursor);
            Find("Stone").GetComponent<ItemInteractive>().Item_description_Override = "Heavy";
            PointAt(Find("Stone"));
            Assert.Equal("Heavy", Text("DescriptionText"));
            var ground = World.ScreenPoint(new Vector2(-2, -3.5f));
            // Moving onto bare ground clears both texts and restores the main cursor; the frame
            // lets the hover update run.
            EngineHost.MovePointer(ground.x, ground.y);
            EngineHost.Frame();
            Assert.Equal(("", ""), (Text("DescriptionName"), Text("DescriptionText")));
            Assert.Equal(Ui.MainCursor, EngineHost.Cursor);

            // A right-button click examines, and examining again moves on to the next numbered
            // line.
            ClickOn("Stick", 1);
            Assert.True(RunUntil(() => Said == L("SaySomethingAboutItem_1")));
            RunUntil(() => Said == "");
            ClickOn("Stick", 1);
            Assert.True(RunUntil(() => Said == L("SaySomethingAboutItem_2")));
        }

        [Fact]
        public void Take_StackGivesOneAClickAndHidesWithTheLast()
        {
            Start();
            var stone = Find("Stone");
            ClickOn(stone);
            Assert.True(RunUntil(() => Said == L("02_Kit_Stone_OnTaken_1")));
            Assert.Equal("02_Kit_Stone", Cells[1]);
            Assert.True(stone.activeSelf);

            RunUntil(() => Said == "");
            ClickOn(stone);
            Assert.True(RunUntil(() => Said == L("02_Kit_Stone_OnTaken_2")));
            Assert.Equal(2, Cell(2).Count);
            Assert.False(stone.activeSelf);
            Assert.NotNull(Find("LastItemFx(Clone)"));
            Assert.Equal(2, EngineHost.SoundsPlayed.Count(s => s.clip == "sfx_inventory_pick_up_item"));
        }

        /// <summary>
        /// Stones have a TakeMax line of their own; sticks fall back to the shared ItemMax_1.
        /// </summary>
        [Theory]
        [InlineData("Stones", "02_Kit_Stone_TakeMax")]
        [InlineData("Sticks", "ItemMax_1")]
        public void Take_AtTakeMaxSaysTheItemsOwnLineElseTheSharedOne(string name, string line)
        {
            Level();
            // The fourth take of five is refused with the line, so cell 2 holds 3, its label reads
            // 3 and the scene stack keeps 5 - 3 = 2; picking the cell up carries all 3.
            for (var i = 0; i < 4; i++) ClickOn(name);

            Assert.True(RunUntil(() => Said == L(line)));
            Assert.Equal(3, Cell(2).Count);
            Assert.Equal("3", Cell(2)._itemsCount.text);
            Assert.Equal(2, Find(name).GetComponent<ItemInteractive>().HowMany);
            RunUntil(() => Said == "");
            ClickCell(2);
            Assert.Equal("3", Text("DraggedCount"));
        }

        [Fact]
        public void Combine_ItemInHandOnItsPairMakesTheItemElseCantDoIt()
        {
            Start();
            ClickOn("Stone");
            RunUntil(() => Said == "");
            ClickOn("Stick");
            RunUntil(() => Said == "");
            // Stick onto stone makes a sling in the stone's cell and empties the stick's cell,
            // with the combine effect and sound.
            ClickCell(3);
            ClickCell(2);

            Assert.Equal(new[] { "01_Kit_DemoNote", "04_Kit_Sling", "" }, Cells.Take(3));
            Assert.Null(Hand);
            Assert.True(Find("CombineFx").GetComponent<ParticleSystem>().isPlaying);
            Assert.Contains(EngineHost.SoundsPlayed, s => s.clip == "sfx_inventory_combine_items");

            ClickCell(2);
            // An item with no recipe against the clicked scene item says the can't-do line and
            // stays in the hand.
            ClickOn("Stone");
            Assert.True(RunUntil(() => Said == L("I_Cant_Do_It_1")));
            Assert.Equal("04_Kit_Sling", Hand);

            RunUntil(() => Said == "");
            ClickCell(3);
            Inventory.LoadInventory(new[] { new InventoryCellData { Item = "02_Kit_Stone", Count = 2 }, new InventoryCellData { Cell = 1, Item = "03_Kit_Stick" } });
            // With a stack of two stones only one is used: cell 1 keeps one stone and the sling
            // goes into cell 2, which the stick left.
            ClickCell(2);
            ClickCell(1);
            EngineHost.Run(1);
            Assert.Equal(new[] { "02_Kit_Stone", "04_Kit_Sling" }, Cells.Take(2));
            Assert.Equal(1, Cell(1).Count);

            Inventory.LoadInventory(new[] { new InventoryCellData { Item = "02_Kit_Stone" }, new InventoryCellData { Cell = 1, Item = "03_Kit_Stick" }, new InventoryCellData { Cell = 6, Item = "04_Kit_Sling" } });
            // When a sling already lies on the second page, the new one merges into it, giving
            // count 2, and that page is shown.
            ClickCell(2);
            ClickCell(1);
            Assert.True(Cell(7).gameObject.activeInHierarchy);
            Assert.Equal(2, Cell(7).Count);
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 2)]
        public void Combine_SceneItemAndHandAsParentsEitherWayRound(bool handIsMother, int inHand)
        {
            Level();
            var bush = Find("Bush").GetComponent<ItemInteractive>();
            var stick = Template("03_Kit_Stick");
            // The recipe is set on the stone template with the bush and the stick in either role,
            // and both orders must combine.
            Template("02_Kit_Stone").Parents = handIsMother
                ? new RecieptParents { Mother = stick, Father = bush }
                : new RecieptParents { Mother = bush, Father = stick };
            for (var i = 0; i < inHand; i++) ClickOn("Sticks");
            ClickCell(2);
            ClickOn(bush.gameObject);
            EngineHost.Run(1);

            Assert.Equal("", Said);
            Assert.True(Find("CombineFx").GetComponent<ParticleSystem>().isPlaying);
            // With one stick in hand the product replaces it in the hand; with two, one stick
            // stays in hand and the stone goes into a cell.
            Assert.Equal(inHand == 1 ? "02_Kit_Stone" : "03_Kit_Stick", Hand);
            Assert.Equal(1, Ui.CurrentlyDraggedCount);
            Assert.Equal(inHand == 2, Cells.Contains("02_Kit_Stone"));
        }
    }
}
