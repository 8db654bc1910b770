/*
 * Checks the pause menu and the game's sound and feedback parts through keys, buttons and clicks:
 * pausing and its buttons, when saving is offered, the language switch, volume sliders and
 * fullscreen, sound components, the sound dispatcher, and the feedback form sent to a server the
 * test starts. Language and volumes are checked again after Restart, which keeps the preferences
 * folder.
 */
using System.Linq;
using Example;
using FeedbackServerStandIn;
using LostInBardo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : Play
    {
        /// <summary>
        /// Gives NaN when the mixer has no parameter of that name, so a wrong name fails the
        /// comparison.
        /// </summary>
        static float Mixer(string name) => World.Mixer.GetFloat(name, out var v) ? v : float.NaN;

        [Fact]
        public void MainMenu_EscapePausesPutsHandBackAndOffersItsButtons()
        {
            Start();
            // A right-button click on the note opens its poster, which the first Escape closes.
            ClickCell(1, 1);
            EngineHost.Key(KeyCode.Escape);
            EngineHost.Frame();
            Assert.False(Find("DemoNotePoster").activeSelf);
            EngineHost.Key(KeyCode.Escape);
            ClickCell(1);
            Assert.Equal("01_Kit_DemoNote", Hand);

            // Opening the menu pauses time and returns the hand's note to cell 1.
            EngineHost.Key(KeyCode.Escape);
            Assert.True(Find("MainMenu").activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.Null(Hand);
            Assert.Equal("01_Kit_DemoNote", Cells[0]);
            Assert.Equal("v.1.3.12", Text("VersionText"));
            Assert.Equal("13.12.2026", Text("VersionDate"));
            // The save button does not press in the main scene, while the credits button does and
            // swaps the version view for the credits.
            Assert.False(EngineHost.PressButton("SaveButton"));
            Assert.True(EngineHost.PressButton("CreditsButton"));
            Assert.True(Find("Credits").activeSelf);
            Assert.False(Find("VersionView").activeSelf);
            // The two link buttons open their localised addresses, in that order.
            EngineHost.PressButton("FacebookButton");
            EngineHost.PressButton("SteamButton");
            Assert.Equal(new[] { L("FacebookUrl"), L("SteamUrl") }, EngineHost.OpenedUrls);

            EngineHost.Key(KeyCode.Escape);
            Assert.False(Find("MainMenu").activeSelf);
            Assert.Equal(1f, Time.timeScale);
            // ExitApp called with the menu closed requests no quit; the exit button pressed in the
            // menu does.
            Find("ExitButton").GetComponent<ExitApplication>().ExitApp();
            Assert.False(EngineHost.QuitRequested);

            // Reopening the menu shows the version view again, not the credits left open before.
            EngineHost.Key(KeyCode.Escape);
            Assert.True(Find("VersionView").activeSelf);
            Assert.False(Find("Credits").activeSelf);
            EngineHost.PressButton("ExitButton");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void MainMenu_SaveIsOnElsewhereAndOffDuringAnEvent()
        {
            Start();
            EnterLevel("Quiet", () => { });
            EngineHost.Key(KeyCode.Escape);
            // In a level of the test's own the save button is enabled, but with an event in
            // progress both save and load are disabled.
            Assert.True(Find("SaveButton").GetComponent<Button>().interactable);
            EngineHost.Key(KeyCode.Escape);
            Ui.EventInProgress = true;
            EngineHost.Key(KeyCode.Escape);
            Assert.False(Find("SaveButton").GetComponent<Button>().interactable);
            Assert.False(Find("LoadButton").GetComponent<Button>().interactable);
        }

        [Fact]
        public void Language_SwitchesRelabelsHiddenTextsAndPersists()
        {
            Start();
            EngineHost.Key(KeyCode.Escape);
            // One press switches to Russian and relabels texts in hidden panels too, such as the
            // credits and the feedback title.
            EngineHost.PressButton("LanguageButton");

            Assert.Equal(Locale.Rus, Localisation.CurrentLocale);
            Assert.Equal("(Russian)", Text("LanguageValue"));
            Assert.Equal("Сохранить", Text("SaveButtonLabel"));
            Assert.Equal("Небольшое приключение-пример. Спасибо за игру!", Text("Credits"));
            Assert.Equal("Расскажите, что вы думаете", Text("FeedbackTitle"));

            // After Restart the language is kept, and a second press goes back to English.
            Restart();
            EngineHost.Key(KeyCode.Escape);
            EngineHost.Frame();
            Assert.Equal("Сохранить", Text("SaveButtonLabel"));
            EngineHost.PressButton("LanguageButton");
            Assert.Equal("(English)", Text("LanguageValue"));
            Assert.Equal("Save", Text("SaveButtonLabel"));
        }

        [Fact]
        public void Settings_SlidersSetTheMixerThroughTheCurveAndPersistToggleSetsFullscreen()
        {
            Start();
            // Defaults before any slider moves: music at -20, effects at 0.
            Assert.Equal(-20f, Mixer("Music"), 3);
            Assert.Equal(0f, Mixer("SFX"), 3);
            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("SettingsButton");
            // Slider values are mapped before reaching the mixer: 0.5 gives -40 for music and 0.25
            // gives -60 for effects.
            Find("MusicSlider").GetComponent<Slider>().value = 0.5f;
            Find("SoundSlider").GetComponent<Slider>().value = 0.25f;
            Assert.Equal(-40f, Mixer("Music"), 3);
            Assert.Equal(-60f, Mixer("SFX"), 3);
            var toggle = Find("FullscreenToggle").GetComponent<Toggle>();
            toggle.isOn = false;
            Assert.False(Screen.fullScreen);
            toggle.isOn = true;
            Assert.True(Screen.fullScreen);

            // After Restart the mixer values and the sliders both come back as stored.
            Restart();
            Assert.Equal(-40f, Mixer("Music"), 3);
            Assert.Equal(-60f, Mixer("SFX"), 3);
            EngineHost.Key(KeyCode.Escape);
            EngineHost.PressButton("SettingsButton");
            Assert.Equal(0.5f, Find("MusicSlider").GetComponent<Slider>().value);
            Assert.Equal(0.25f, Find("SoundSlider").GetComponent<Slider>().value);
        }

        /// <summary>
        /// Adds a PlaySound with its private clip and timing fields set; in the test below 1 plays
        /// on enable and 2 on click.
        /// </summary>
        static void Sound(GameObject go, string clip, int when)
        {
            var sound = go.AddComponent<PlaySound>();
            EngineHost.Set(sound, "_soundName", clip);
            EngineHost.Set(sound, "_playWhen", when);
        }

        [Fact]
        public void Sound_ComponentsPlayOnEnableAndClickAndTheFaderSwitchesSnapshotsOnExits()
        {
            Start();
            AudioMixerSnapshot main = new AudioMixerSnapshot { audioMixer = World.Mixer }, quiet = new AudioMixerSnapshot { audioMixer = World.Mixer };
            EnterLevel("Sounds", () =>
            {
                Sound(World.Obj("Chime"), "PageOpen", 1);
                var bell = World.Obj("Bell", null, 4, 0, -1);
                bell.AddComponent<BoxCollider2D>();
                Sound(bell, "Inventory_Dust", 2);
                var zone = World.Obj("Zone", null, 0, -2);
                var trigger = zone.AddComponent<BoxCollider2D>();
                (trigger.isTrigger, trigger.size) = (true, new Vector2(2, 2));
                // The fader gets two snapshots of the same mixer, around a 2 by 2 trigger at (0,
                // -2).
                EngineHost.Set(EngineHost.Set(zone.AddComponent<VolumeFader>(), "_mainShapshot", main), "_secondaryShapshot", quiet);
            });
            Assert.Contains(("sfx_page_open", 0.7f, 1f), EngineHost.SoundsPlayed);

            ClickOn("Bell");
            Assert.Contains(("sfx_inventory_dust", 0.4f, 0.9f), EngineHost.SoundsPlayed);
            Assert.Contains(("sfx_click", 0.8f, 1f), EngineHost.SoundsPlayed);
            EngineHost.Run(3f);
            Assert.Same(quiet, World.Mixer.CurrentSnapshot);
            // Each step walks to x = 0, inside the trigger, or x = -6, outside it: entering keeps
            // the snapshot and each exit switches it, quiet, main, main, quiet.
            foreach (var (x, now) in new[] { (0, quiet), (-6, main), (0, main), (-6, quiet) })
            {
                var p = World.ScreenPoint(new Vector3(x, -2));
                EngineHost.Click(p.x, p.y);
                EngineHost.Run(3f);
                Assert.Same(now, World.Mixer.CurrentSnapshot);
            }
        }

        [Fact]
        public void SoundDispatcher_ScalesByTheSoundVolumeKeepsOneSourceAClipRestoresAGivenSourceAndLogsUnknownNames()
        {
            Start();
            var sounds = GameManager.SoundDispatcher;
            // At a sound volume of 0.5, page close is recorded at 0.35, and two plays keep one
            // AudioSource for that clip.
            sounds.SoundsVolume = 0.5f;
            sounds.PlaySound("PageClose");
            sounds.PlaySound("PageClose");
            Assert.All(EngineHost.SoundsPlayed.TakeLast(2), p => Assert.Equal(("sfx_page_close", 0.35f, 0.95f), p));
            Assert.Single(sounds.GetComponents<AudioSource>(), s => s.clip.name == "sfx_page_close");

            var radio = World.Obj("Radio").AddComponent<AudioSource>();
            radio.volume = 0.8f;
            // Through a given source the click is recorded at 0.4, half of 0.8; after about a
            // second the source's own volume is back at 0.8.
            sounds.PlaySound("Click", radio);
            sounds.PlaySound("Click", radio);
            Assert.Equal(("sfx_click", 0.4f, 1f), EngineHost.SoundsPlayed.Last());
            EngineHost.Run(1.1f);
            Assert.Equal(0.8f, radio.volume);

            // An unknown name logs an error that names it.
            sounds.PlaySound("NoSuchSound");
            Assert.Contains(EngineHost.Errors, e => e.Contains("NoSuchSound"));
        }

        [Fact]
        public void Feedback_TypedTextReachesTheServerAndTheFormCloses()
        {
            using var server = FeedbackServer.Start();
            // Registers the server's URL and boots directly, since Start would register the
            // default address.
            Register(server.Url);
            EngineHost.Boot();
            EngineHost.Run(2f);
            var form = Find("FeedbackForm");

            ClickOn("FeedbackBoard");
            EngineHost.Frame();
            Assert.True(form.activeSelf);
            // Sending with no text keeps the form open and sends nothing.
            EngineHost.PressButton("FeedbackSend");
            EngineHost.Run(0.5f);
            Assert.True(form.activeSelf);
            EngineHost.Type("The soup was cold");
            EngineHost.PressButton("FeedbackSend");
            // The form closes once the message is sent, and the server holds exactly the typed
            // text.
            Assert.True(RunUntil(() => !form.activeSelf, 5f));
            Assert.Equal(new[] { "The soup was cold" }, server.Messages);

            ClickOn("FeedbackBoard");
            EngineHost.Frame();
            Assert.True(form.activeSelf);
            // A click on the panel itself keeps the form open; a click at (1200, 50), off it,
            // closes it.
            ClickOn("FeedbackPanel");
            EngineHost.Frame();
            Assert.True(form.activeSelf);
            EngineHost.Click(1200, 50);
            EngineHost.Frame();
            Assert.False(form.activeSelf);
            ClickOn("FeedbackBoard");
            EngineHost.Frame();
            // A right-button click on the panel, and Escape, also close the form, and no further
            // message is sent.
            ClickOn("FeedbackPanel", 1);
            EngineHost.Frame();
            Assert.False(form.activeSelf);
            ClickOn("FeedbackBoard");
            EngineHost.Frame();
            EngineHost.Key(KeyCode.Escape);
            Assert.False(form.activeSelf);
            Assert.Single(server.Messages);
        }
    }
}
