/*
 * Checks the inventory through clicks on its cells: taking whole stacks into the hand, merging,
 * swapping, putting back, describing and examining, and how pages of six cells are added, turned
 * and removed. Each test fills cells through LoadInventory, then reads the cells, the hand and the
 * screen. Cell numbers are 1-based while Cells is 0-based, so Cell(2) is Cells[1].
 */
using System.Linq;
using System.Threading;
using Example;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class InventoryTests : Play
    {
        /// <summary>Puts items into cells (0-based) as a loaded save does.</summary>
        static void Load(params (int cell, string id)[] cells) =>
            Inventory.LoadInventory(cells.Select(c => new InventoryCellData { Cell = c.cell, Item = c.id }));

        [Fact]
        public void Inventory_CellsTakeDropSwapPutBackDescribeAndExamine()
        {
            Start();
            // Cell 2 holds a stack of 2 stones and cell 3 one stone, since the unset Count works
            // out as 1: merging it into the 2 in cell 5 gives 3 below.
            Inventory.LoadInventory(new[] { new InventoryCellData { Item = "01_Kit_DemoNote" }, new InventoryCellData { Cell = 1, Item = "02_Kit_Stone", Count = 2 }, new InventoryCellData { Cell = 2, Item = "02_Kit_Stone" } });
            // Taking picks up the whole stack, so the cell drops to 0 and the hand carries 2.
            ClickCell(2);
            Assert.Equal("02_Kit_Stone", Hand);
            Assert.Equal((0, 2), (Cell(2).Count, Ui.CurrentlyDraggedCount));
            ClickCell(5);
            Assert.Null(Hand);
            Assert.Equal(2, Cell(5).Count);
            Assert.Equal(new[] { "01_Kit_DemoNote", "", "02_Kit_Stone", "", "02_Kit_Stone" }, Cells.Take(5));
            // Dropping a stone on a cell with the same item merges the stacks, 1 + 2 = 3 in cell
            // 5, and empties the hand.
            ClickCell(3);
            ClickCell(5);
            Assert.Null(Hand);
            Assert.Equal((0, 3), (Cell(3).Count, Cell(5).Count));

            // Dropping on a different item swaps them: the note goes into cell 5 and its stones
            // come into the hand.
            ClickCell(1);
            ClickCell(5);
            Assert.Equal("02_Kit_Stone", Hand);
            Assert.Equal("01_Kit_DemoNote", Cells[4]);

            var ground = World.ScreenPoint(new Vector2(0, 0));
            // A right-button click on the ground puts the hand's item back, here into cell 1,
            // which the note left empty.
            EngineHost.Click(ground.x, ground.y, 1);
            Assert.Null(Hand);
            Assert.Equal("02_Kit_Stone", Cells[0]);

            PointAt(Cell(5).gameObject);
            Assert.Equal(L("01_Kit_DemoNote_Description"), Text("DescriptionText"));
            // A right-button click on a cell examines its item, opening the note's poster over a
            // dimmed background.
            ClickCell(5, 1);
            Assert.True(RunUntil(() => Find("DemoNotePoster")?.activeSelf == true));
            Assert.True(Find("DimBackground").activeSelf);
        }

        [Fact]
        public void Paging_AFullInventoryGetsAPageAndArrowsAndWheelPageAroundTheEnds()
        {
            Start();
            Load(Enumerable.Range(0, 12).Select(i => (i, "03_Kit_Stick")).ToArray());
            ClickOn("Stone");
            RunUntil(() => Said == "");
            // Twelve full cells plus the taken stone add a third page, 12 + 6 = 18 cells, with the
            // stone in the first new cell and that page shown at once.
            Assert.Equal(18, Cells.Length);
            Assert.Equal("02_Kit_Stone", Cells[12]);
            Assert.True(Cell(13).gameObject.activeInHierarchy);
            Assert.True(Find("Arrows").activeSelf);

            // Arrows wrap round: right from the third page gives the first, then two steps left
            // give the third and then the second.
            ClickOn("ArrowRight");
            Assert.True(Cell(1).gameObject.activeInHierarchy);
            ClickOn("ArrowLeft");
            ClickOn("ArrowLeft");
            Assert.True(Cell(7).gameObject.activeInHierarchy);
            Assert.False(Cell(13).gameObject.activeInHierarchy);

            EngineHost.Wheel(0.1f);
            Assert.True(Cell(13).gameObject.activeInHierarchy);
            // A second wheel step straight after the first is ignored; after each 600 ms wait, a
            // positive step wraps to the first page and a negative one back to the third.
            EngineHost.Wheel(0.1f);
            Assert.True(Cell(13).gameObject.activeInHierarchy);
            Thread.Sleep(600);
            EngineHost.Wheel(0.1f);
            Assert.True(Cell(1).gameObject.activeInHierarchy);
            Thread.Sleep(600);
            EngineHost.Wheel(-0.1f);
            Assert.True(Cell(13).gameObject.activeInHierarchy);
        }

        [Fact]
        public void EmptiedPagesGoAwayAndTheCellsBehindAreRenumbered()
        {
            Start();
            Load((0, "01_Kit_DemoNote"), (12, "02_Kit_Stone"), (18, "03_Kit_Stick"));
            ClickOn("ArrowLeft");
            ClickOn("ArrowLeft");
            ClickCell(13);
            ClickOn("ArrowRight");
            ClickOn("ArrowRight");
            ClickCell(2);

            // Moving the stone off the third page leaves only two pages: the stick from cell 19
            // becomes cell 7, in group 1, and can still be taken.
            Assert.Equal(12, Cells.Length);
            Assert.Equal("03_Kit_Stick", Cells[6]);
            Assert.Equal(1, Cell(7).CellGroup);
            ClickCell(7);
            Assert.Equal("03_Kit_Stick", Hand);
        }

        [Fact]
        public void TheLastItemLeavingThroughTheHandLeavesOnePage()
        {
            Start();
            EnterLevel("WillardLevel", () =>
            {
                var willard = World.Item<Willard>("Willard", "09_Kit_Willard", 0, 3);
                willard.BottleOldWine = Template("01_Kit_DemoNote");
                EngineHost.Set(willard, "Scenarios", Enumerable.Range(0, 3).Select(i => willard.gameObject.AddComponent<Scenario>()).ToList());
            });
            ClickCell(1);
            ClickOn("Willard");

            Assert.Empty(EngineHost.Errors);
            Assert.Null(Hand);
            // With no item left, one empty page of six cells stays, and the arrows are hidden.
            Assert.Equal(new[] { "", "", "", "", "", "" }, Cells);
            Assert.False(Find("Arrows").activeSelf);
        }
    }
}
