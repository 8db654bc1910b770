/*
 * Boots the game, checks the first level, then changes the language, volumes and inventory,
 * restarts and checks that those changes survive. A second test opens the cellar without the boot
 * scene and expects the main scene instead, with its managers and player.
 */
using System.Linq;
using Example;
using LostInBardo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests : Play
    {
        [Fact]
        public void Start_BootSceneLoadsFirstLevelWithPlayerAndInventory()
        {
            Start();

            Assert.Equal(World.MainScene, EngineHost.ActiveScene);
            Assert.True(Find("PlayerBody").activeSelf);
            Assert.Equal("01_Kit_DemoNote", Cells[0]);
            Assert.Equal(1f, Find("InventoryPanel").GetComponent<CanvasGroup>().alpha);
            Assert.Empty(EngineHost.Errors);

            // Takes the stone, switches language, sets both volumes and walks into the cellar, so
            // that Restart has saved state to restore.
            ClickOn("Stone");
            EngineHost.Run(4f);
            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("LanguageButton");
            EngineHost.PressButton("SettingsButton");
            Find("MusicSlider").GetComponent<Slider>().value = 0.25f;
            Find("SoundSlider").GetComponent<Slider>().value = 0.5f;
            EngineHost.Key(KeyCode.Escape);
            ClickOn("CellarDoor");
            Assert.True(RunUntil(() => EngineHost.ActiveScene == World.CellarScene && !Ui.LevelLoading));
            EngineHost.Run(1f);

            // After a restart the game is back in the main scene, yet language, volumes, the stone
            // in cell 1 and its count are all kept.
            Restart();

            Assert.Equal(World.MainScene, EngineHost.ActiveScene);
            Assert.Equal(Locale.Rus, Localisation.CurrentLocale);
            Assert.Equal((0.25f, 0.5f), (GameManager.SoundDispatcher.MusicVolume, GameManager.SoundDispatcher.SoundsVolume));
            Assert.Equal("02_Kit_Stone", Cells[1]);
            Assert.Equal(1, Find("Stone").GetComponent<ItemInteractive>().HowMany);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void Start_LevelOpenedWithoutBootSceneLoadsBuildIndexZero()
        {
            // Skips Start, so only the scene opened here is loaded.
            Register();
            EngineHost.Open(World.CellarScene);
            EngineHost.Run(2f);

            Assert.Equal(World.MainScene, EngineHost.ActiveScene);
            Assert.NotNull(Find("LevelManager"));
            Assert.Null(Find("KitchenDoor"));
            Assert.True(Find("PlayerBody").activeSelf);
        }
    }
}
