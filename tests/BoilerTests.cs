/*
 * Builds a kitchen level in code and cooks in its pot by clicking inventory cells and then the
 * pot. The tests check what is said, which sounds play, the pot's description override and the
 * colour of its water. Level fills cells 2, 3 and 4 from the shelves and registers the given
 * recipes in argument order. The second test shows that order decides which recipe cooks. Drop
 * moves one item per cell into the pot and reports only the line that follows the last one, so
 * each case is judged by its final ingredient.
 */
using System.Linq;
using LostInBardo;
using UnityEngine;
using Xunit;
using static Example.World;

namespace Tests
{
    public class BoilerTests : Scenes
    {
        /// <summary>
        /// Assigned inside the EnterLevel builder, so it has no pot until Level has run.
        /// </summary>
        Boiler _pot;

        /// <summary>
        /// Properties rather than fields, so each access calls Template again.
        /// </summary>
        static ItemInteractive Stone => Template("02_Kit_Stone");
        static ItemInteractive Stick => Template("03_Kit_Stick");

        /// <summary>
        /// The name, description and only character phrase all use the same key, so a test compares
        /// any of them with L(key). The red SoupColor is what the first test's Red check waits for.
        /// </summary>
        static T Recipe<T>(string key, ReceiptTypes type = ReceiptTypes.Standard) where T : BoilerReceipt
        {
            var r = ScriptableObject.CreateInstance<T>();
            r.Name = r.DescriptionString = key;
            r.Type = type;
            r.SoupColor = Color.red;
            r.CharacterPhrasesId.Add(key);
            return r;
        }

        /// <summary>A kitchen with three stones, three sticks, a sling, the pot and its handle; cells 2, 3, 4 once taken.</summary>
        void Level(params BoilerReceipt[] recipes)
        {
            EnterLevel("Kitchen", () =>
            {
                // HowMany 3 lets each of the three later clicks on Stones take one. The sticks
                // work the same way.
                Item<ItemInteractive>("Stones", "02_Kit_Stone", -6, 3, true).HowMany = 3;
                Item<ItemInteractive>("Sticks", "03_Kit_Stick", -4, 3, true).HowMany = 3;
                Item<ItemInteractive>("Sling", "04_Kit_Sling", -2, 3, true);
                _pot = Item<Boiler>("Pot", "09_Kit_Pot", -1, 5);
                _pot.gameObject.AddComponent<Rigidbody2D>();
                // Each part carries both a SpriteRenderer and a ParticleSystem, so one helper can
                // fill the pot's GameObject slots and its ParticleSystem slots alike.
                GameObject Part(string name)
                {
                    var go = Obj(name, _pot.transform);
                    go.AddComponent<SpriteRenderer>();
                    go.AddComponent<ParticleSystem>();
                    return go;
                }
                (_pot.Water, _pot.Smoke, _pot.WaterBubbles) = (Part("Water"), Part("Smoke"), Part("WaterBubbles"));
                (_pot.Bubble_fx_1, _pot.Bubble_fx_2, _pot.Bubble_fx_3) = (Part("Bubble1"), Part("Bubble2"), Part("Bubble3"));
                (_pot.FireBig, _pot.Fire_Sparkles) = (Part("Fire").GetComponent<ParticleSystem>(), Part("FireSparkles").GetComponent<ParticleSystem>());
                // This scene plays the page-open clip. It is wired below as the pot's
                // first-ingredient scene, and the first test finds sfx_page_open after the first
                // stone.
                var first = Scene("FirstIngredient");
                Act<PlaySoundEvent>(first, 0, 0, null, ("_audioClipName", "PageOpen"));
                // Private fields are set by name. Making the sling template the only soup
                // container lets the sling ladle soup, and the action keyed on the stick makes a
                // dropped stick say OnTaken_2.
                With(_pot, ("WaterSparkles", Part("Sparkles")), ("FirstIngridient", first), ("_defaultSoupColor", Color.black), ("_soupContainers", new[] { Template("04_Kit_Sling") }),
                    ("_actions", new ActionContainer { { Stick, new ItemInteractiveAction { SayIt = "OnTaken_2" } } }));
                // The pot accepts only stones and sticks. The sling is not among them.
                _pot._compatibleItems.AddRange(new[] { Stone, Stick });
                // Registered in argument order, which is the order the pot tries recipes in the
                // theory below.
                foreach (var r in recipes) _pot.AddReceipt(r);
                // Supplies the refusal for an empty-handed click and the not-ready description and
                // examine lines.
                Boxes(_pot.gameObject, Box("CantTakeIt"), Box("SomethingNotReady"), Box("SomethingNotReadyExamine"));
                var handle = Item<BoilerHandle>("Handle", "10_Kit_Handle", 4, 0);
                // Without the pot reference the handle has nothing to clear. Its ClearBoiler box
                // gives the line it says.
                With(handle, ("_boiler", _pot));
                Boxes(handle.gameObject, Box("ClearBoiler"));
            });
            foreach (var name in new[] { "Stones", "Stones", "Stones", "Sticks", "Sticks", "Sticks", "Sling" }) ClickOn(name);
        }

        /// <summary>Drops one item of each cell into the pot, puts the rest back; returns the last line said.</summary>
        string Drop(params int[] cells)
        {
            // Remains empty when the pot says nothing, as after the stew's first stone.
            var said = "";
            foreach (var cell in cells)
            {
                // Waits out any earlier line so that the text read below belongs to this drop.
                RunUntil(() => Said == "");
                ClickCell(cell);
                ClickOn(_pot.gameObject);
                // 1.2 seconds gives the pot time to react before its line is read.
                EngineHost.Run(1.2f);
                said = Said;
                RunUntil(() => Said == "");
                ClickCell(cell);
                EngineHost.Run(0.1f);
            }
            return said;
        }

        [Fact]
        public void Boiler_ItemsCookARecipeThatAContainerLadlesAndTheHandleClears()
        {
            Start();
            // Two stones make this stew. The examine line and the sling's ladle action let later
            // steps tell those two interactions apart.
            var stew = Recipe<StandardReceipt>("04_Kit_Sling_Description");
            stew.Ingridients.AddRange(new[] { Stone, Stone });
            stew.ExamineString = "03_Kit_Stick_Description";
            // Ladling returns a stone. Cell 2 falls from three stones to one after two drops, so a
            // count of two later proves the stone came back.
            stew._actions.Add(Template("04_Kit_Sling"), new ItemInteractiveAction { GetIt = Stone, SayIt = "OnTaken_1" });
            Level(stew);
            // The line expected when the sling is used on the pot before anything has cooked comes
            // from this box.
            Boxes(Template("04_Kit_Sling").gameObject, Box("CantGetFromBoiler"));
            // Uses a tolerance instead of exact equality. RunUntil polls it until the water
            // reaches the recipe's red.
            bool Red() => _pot.Water.GetComponent<SpriteRenderer>().color is var c && c.r > 0.95f && c.g < 0.05f;

            ClickOn(_pot.gameObject);
            Assert.True(RunUntil(() => Said == L("CantTakeIt_1")));
            // One stone matches no recipe: nothing is said, the first-ingredient sound plays, and
            // the description becomes the not-ready line.
            Assert.Equal("", Drop(2));
            Assert.Contains(EngineHost.SoundsPlayed, p => p.clip == "sfx_page_open");
            Assert.Equal(L("SomethingNotReady_1"), _pot.Item_description_Override);
            // The sling is refused while nothing has cooked and is then put back into cell 4.
            ClickCell(4);
            ClickOn(_pot.gameObject);
            Assert.True(RunUntil(() => Said == L("CantGetFromBoiler_1")));
            RunUntil(() => Said == "");
            ClickCell(4);

            // The second stone completes the stew. The pot says its name, plays the ready sound,
            // shows its description and turns the water red.
            Assert.Equal(L(stew.Name), Drop(2));
            Assert.Contains(EngineHost.SoundsPlayed, p => p.clip == "sfx_kitchen_eat_ready");
            Assert.Equal(L(stew.DescriptionString), _pot.Item_description_Override);
            Assert.True(RunUntil(Red));
            // A round trip through the cellar must keep the cooked state, so the water is red
            // again after the reload.
            foreach (var level in new[] { CellarScene, "Kitchen" })
            {
                GameManager.SceneSwitcher.SwitchLevel(level);
                EngineHost.Run(3);
            }
            Assert.True(RunUntil(Red));
            // Button 1 examines the pot, which now speaks the recipe's examine line. The screen
            // click then dismisses it.
            ClickOn(_pot.gameObject, 1);
            Assert.True(RunUntil(() => Said == L(stew.ExamineString)));
            EngineHost.Click(640, 100, 1);
            RunUntil(() => Said == "");

            // Ladling with the sling leaves the hand empty and says the recipe's action line.
            ClickCell(4);
            ClickOn(_pot.gameObject);
            Assert.True(RunUntil(() => Said == L("OnTaken_1")));
            Assert.Null(Hand);
            Assert.True(RunUntil(() => Cell(2).Count == 2));
            // A stick in the cooked pot gives the pot's own OnTaken_2 line and is taken from cell
            // 3, three down to two. The description returns to not ready.
            Assert.Equal(L("OnTaken_2"), Drop(3));
            Assert.Equal(2, Cell(3).Count);
            Assert.Equal(L("SomethingNotReady_1"), _pot.Item_description_Override);
            // The handle empties the pot and its description. Two more stones then cook the stew
            // from scratch.
            ClickOn("Handle");
            Assert.True(RunUntil(() => Said == L("ClearBoiler_1")));
            Assert.Equal("", _pot.Item_description_Override);
            Assert.Equal(L(stew.Name), Drop(2, 2));

            // Boiling is set directly to 3. One frame later the water bubbles and only the first
            // bubble effect are on, and the big fire emits at 100.
            _pot.Boiling = 3;
            EngineHost.Frame();
            Assert.True(_pot.WaterBubbles.activeSelf && _pot.Bubble_fx_1.activeSelf && !_pot.Bubble_fx_2.activeSelf);
            Assert.Equal(100f, _pot.FireBig.emissionRate);

            // Starting from [stew, other], the three moves must end as [other, stew], with the
            // moves at either end of the list included.
            var other = Recipe<IngredientsSameReceipt>("x");
            _pot.AddReceipt(other);
            _pot.ReceiptUp(0);
            _pot.ReceiptDown(1);
            _pot.ReceiptUp(1);
            Assert.Equal(new BoilerReceipt[] { other, stew }, _pot.Receipts);
            // Swapping back and deleting other must leave the stew alone, and ClearReceipts then
            // empties the list.
            _pot.ReceiptDown(0);
            _pot.DeleteReceipt(other);
            Assert.Equal(new BoilerReceipt[] { stew }, _pot.Receipts);
            _pot.ClearReceipts();
            Assert.Empty(_pot.Receipts);
            Assert.Empty(EngineHost.Errors);
        }

        /// <summary>
        /// Recipes are tried in this order: stone plus stick, two identical items, three or more
        /// stones, then exactly two items. Cells 3,2 match the first. With 2,2 the identical-items
        /// recipe is reached before the two-item one, says its line, but leaves the description
        /// unchanged. Cells 2,2,2 reach the three-stone count. Cells 3,3,2 match nothing: three
        /// items exceed the two-item range and are not all stones, so nothing is said.
        /// </summary>
        [Theory]
        [InlineData("3,2", "04_Kit_Sling_Description", true)]
        [InlineData("2,2", "02_Kit_Stone_Description", false)]
        [InlineData("2,2,2", "03_Kit_Stick_Description", true)]
        [InlineData("3,3,2", "", false)]
        public void Boiler_FirstRecipeInOrderThatMatchesCooks(string cells, string key, bool cooked)
        {
            Start();
            var standard = Recipe<StandardReceipt>("04_Kit_Sling_Description");
            standard.Ingridients.AddRange(new[] { Stone, Stick });
            var same = Recipe<IngredientsSameReceipt>("02_Kit_Stone_Description", ReceiptTypes.IngredientsSame);
            same.Count = 2;
            var three = Recipe<IngredientsCountReceipt>("03_Kit_Stick_Description", ReceiptTypes.IngredientsCount);
            (three.SameItem, three.CountFrom) = (Stone, 3);
            var two = Recipe<IngredientsCountReceipt>("01_Kit_DemoNote_Description", ReceiptTypes.IngredientsCount);
            (two.CountFrom, two.CountTo) = (2, 2);
            Level(standard, same, three, two);

            Assert.Equal(L(key), Drop(cells.Split(',').Select(int.Parse).ToArray()));
            Assert.Equal(cooked, _pot.Item_description_Override == L(key));
        }
    }
}
