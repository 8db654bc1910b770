using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using LostInBardo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class InterfaceTests : Play
    {
        static string Examine(string name)
        {
            ClickOn(name, 1);
            EngineHost.Run(0.2f);
            var said = Said;
            // Letting the line finish means the next call starts with nothing shown.
            EngineHost.Run(3.5f);
            return said;
        }

        static bool Blocked => Find("SceneBlocker").GetComponent<BoxCollider2D>().enabled;

        [Fact]
        public void Speech_PlayerAndOthersSpeakInTheirBubbleFollowingTheSpeaker()
        {
            Start();
            // With a one-second delay, nothing shows at 0.5 s and the blocker is already on. At
            // 1.1 s the line shows, and a click clears it and lifts the blocker.
            Ui.ShowMainCharacterPhrase("Hello", 1f);
            EngineHost.Run(0.5f);
            Assert.Equal("", Said);
            Assert.True(Blocked);
            EngineHost.Run(0.6f);
            Assert.Equal("Hello", Said);
            EngineHost.Click(640, 100);
            EngineHost.Frame();
            Assert.Equal("", Said);
            Assert.False(Blocked);

            var bubble = Find("MainBubble").GetComponent<Text>();
            var duck = World.Obj("Duck", null, 2, 3).transform;
            // The bubble takes the colour and text of the call and sits at x 144 above the speaker
            // at (2,3). It follows the speaker and reaches x -490 when the speaker moves far left.
            Ui.ShowPhrase("Quack", duck, Color.red, 1f, new Vector3(0, 1));
            EngineHost.Run(0.1f);
            Assert.Equal(("Quack", Color.red), (Said, bubble.color));
            Assert.Equal(144f, bubble.rectTransform.anchoredPosition.x, 2);
            Assert.Equal(TextAnchor.MiddleCenter, bubble.alignment);
            duck.position = new Vector3(-100, 3);
            EngineHost.Frame();
            Assert.Equal(-490f, bubble.rectTransform.anchoredPosition.x, 2);
            EngineHost.Run(1f);
            Assert.Equal("", Said);

            // With a zero offset the text is left-aligned instead of centred, and HidePhrase
            // clears it before its five seconds are up.
            Ui.ShowPhrase("Quack", duck, Color.red, 5f, Vector3.zero);
            EngineHost.Run(0.1f);
            Assert.Equal(TextAnchor.MiddleLeft, bubble.alignment);
            Ui.HidePhrase();
            EngineHost.Frame();
            Assert.Equal("", Said);
        }

        [Fact]
        public void ShowTimedPhrase_EachLineShowsInTurnAndAClickSkipsToTheNext()
        {
            Start();
            // After 3.3 s the second line shows, a click skips to the third, and 3.2 s later
            // nothing is shown.
            Ui.ShowMainCharacterPhrase(new[] { "One", "Two", "Three" });
            EngineHost.Run(0.1f);
            Assert.Equal("One", Said);
            EngineHost.Run(3.2f);
            Assert.Equal("Two", Said);
            EngineHost.Click(640, 100);
            EngineHost.Frame();
            Assert.Equal("Three", Said);
            EngineHost.Run(3.2f);
            Assert.Equal("", Said);
        }

        [Fact]
        public void Posters_OpenOverTheDimmedBackgroundFromSceneOrInventoryAndAnyClickCloses()
        {
            Start();
            // Opening the note from cell 1 shows it over a dim background with the page sound. A
            // click elsewhere closes both without moving the player.
            ClickCell(1, 1);
            EngineHost.Frame();
            Assert.True(Find("DemoNotePoster").activeSelf);
            Assert.True(Find("DimBackground").activeSelf);
            Assert.Contains(EngineHost.SoundsPlayed, s => s.clip == "sfx_page_open");
            var at = Player.transform.position;
            EngineHost.Click(900, 150);
            EngineHost.Run(1f);
            Assert.False(Find("DemoNotePoster").activeSelf);
            Assert.False(Find("DimBackground").activeSelf);
            Assert.Equal(at, Player.transform.position);

            // A map poster prefab is set on a fresh scene item. Clicking cell 1 while it is open
            // closes it and leaves the hand empty.
            EnterLevel("Gallery", () =>
            {
                var map = World.Item<ItemPoster>("Map", "01_Kit_DemoNote", 2, 0);
                EngineHost.Set(map, "Poster", EngineHost.Prefab(() => World.UiObj("MapPoster", null)));
            });
            ClickOn("Map");
            EngineHost.Frame();
            Assert.True(Find("MapPoster").activeSelf);
            Assert.True(Find("DimBackground").activeSelf);
            ClickCell(1);
            EngineHost.Run(0.2f);
            Assert.False(Find("MapPoster").activeSelf);
            Assert.Null(Hand);
            ClickCell(1, 1);
            EngineHost.Frame();
            Assert.True(Find("DemoNotePoster").activeSelf);
        }

        [Fact]
        public void Helpers_ContainerBoxesLocalisationPolygonAndVersion()
        {
            Start();
            ItemInteractive stone = Template("02_Kit_Stone"), stick = Template("03_Kit_Stick");
            var action = new ItemInteractiveAction { SayIt = "x" };
            var container = new ActionContainer { { stone, action } };
            Assert.Same(action, container.GetAction(stone));
            Assert.Null(container.GetAction(stick));
            // OnBeforeSerialize writes the keys list, and OnAfterDeserialize rebuilds from it,
            // dropping the stick added only to the dictionary. It throws once keys holds an extra
            // stick with no value alongside.
            container.OnBeforeSerialize();
            Assert.Equal(new[] { stone }, (List<ItemInteractive>)EngineHost.Get(container, "keys"));
            container.Add(stick, action);
            container.OnAfterDeserialize();
            Assert.Equal(new[] { stone }, container.Keys);
            ((List<ItemInteractive>)EngineHost.Get(container, "keys")).Add(stick);
            Assert.ThrowsAny<Exception>(container.OnAfterDeserialize);

            var box = World.Boxes(World.Obj("Box"), World.Box("ItemMax"));
            var lines = new[] { L("ItemMax_1"), L("ItemMax_2") };
            // Twenty random draws must hit both lines and nothing else, and GetNextString starts
            // at the first.
            Assert.Equal(lines, box.GetAllKeys("ItemMax"));
            Assert.Equal(lines.OrderBy(l => l), Enumerable.Range(0, 20).Select(_ => box.GetRandomString("ItemMax")).Distinct().OrderBy(l => l));
            Assert.Contains(box.GetRandomString(), lines);
            Assert.Equal(lines[0], box.GetNextString());

            Assert.Contains("Menu_Save", Localisation.GetKeys());
            Assert.Contains("Menu_Save", Localisation.GetCategories()["Game"]);
            // (0.2, 0.2) lies inside the unit right triangle.
            Assert.True(InterfaceManager.IsInPolygon(new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1) }, new Vector2(0.2f, 0.2f)));
            Assert.Equal("1.1.2.3", VersionView.GetV());
        }

        [Fact]
        public void BoxWithStrings_ExamineCyclesItsLinesAndAMissingBoxSaysNothing()
        {
            Start();
            // Examining cycles through _1 and _2, then back to _1.
            Assert.Equal(new[] { L("SaySomethingAboutItem_1"), L("SaySomethingAboutItem_2"), L("SaySomethingAboutItem_1") },
                new[] { Examine("Stick"), Examine("Stick"), Examine("Stick") });

            // A box name that does not exist gives the main cursor, an empty examine and empty
            // lookups.
            Find("Stick").GetComponent<ItemInteractive>().ExamineStringBox = "NoSuchBox";
            EngineHost.MovePointer(0, 0);
            EngineHost.Frame();
            PointAt(Find("Stick"));
            Assert.Equal(Ui.MainCursor, EngineHost.Cursor);
            Assert.Equal("", Examine("Stick"));
            Assert.Equal("", Find("Stick").GetComponent<BoxWithStrings>().GetRandomString("NoSuchBox"));
            Assert.Empty(Find("Stick").GetComponent<BoxWithStrings>().GetAllKeys("NoSuchBox"));
        }

        [Fact]
        public void Localisation_SkipsCommentsShortRowsFallBackFirstKeyWinsUnknownIsEmpty()
        {
            Start();
            // The file holds a comment row, a one-text row and a second Menu_Save row with mixed
            // line endings. The language change loads it, and finally deletes it even if the
            // change throws. Afterwards the short row falls back to its only text, the first
            // Menu_Save keeps its translation, the file suffix becomes a category, and unknown or
            // null keys give an empty string.
            var extra = Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "Generated", "Strings.TestRows.txt");
            File.WriteAllText(extra, "// Test_Comment;a;b\nTest_Short;Only English\r\nMenu_Save;Twice;Дважды\n");
            try
            {
                EngineHost.Key(KeyCode.Escape);
                EngineHost.PressButton("LanguageButton");
            }
            finally { File.Delete(extra); }

            Assert.Equal("Only English", L("Test_Short"));
            Assert.Equal("Сохранить", L("Menu_Save"));
            Assert.Equal(new[] { "Test_Short" }, Localisation.GetCategories()["TestRows"]);
            Assert.DoesNotContain(Localisation.GetKeys(), k => k.StartsWith("//"));
            Assert.Equal("", L("No_Such_Key"));
            Assert.Equal("", L(null));
        }

        [Theory]
        [InlineData(5, 5, true)]
        [InlineData(10, 5, true)]
        [InlineData(0, 5, true)]
        [InlineData(-5, 5, false)]
        [InlineData(20, 0, false)]
        [InlineData(5, 15, false)]
        public void IsInPolygon_InsideOrOnAnEdgeOfTheSquareOnly(float x, float y, bool inside)
        {
            var square = new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10) };
            Assert.Equal(inside, InterfaceManager.IsInPolygon(square, new Vector2(x, y)));
        }
    }
}
