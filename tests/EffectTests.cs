/*
 * Registers a Garden scene built from Level plus a trigger zone that carries fade, materialising,
 * particle, smoke-button and spark behaviours, and a leaf that reacts to the pointer. The test
 * walks the player toward (8,-2) through the zone. While the walk is under way the zone's effects
 * are on, and once the target is reached they are reversed. It then fires the spark effect by hand
 * and sweeps the pointer across the leaf.
 */
using LostInBardo;
using UnityEngine;
using Xunit;
using static Example.World;

namespace Tests
{
    public class EffectTests : Play
    {
        static void Garden()
        {
            // A trigger 1 wide and 3 tall at (3,-2) lies across the walk from the player's start
            // toward the click target.
            var zone = Obj("Zone", null, 3, -2);
            var box = zone.AddComponent<BoxCollider2D>();
            (box.isTrigger, box.size) = (true, new Vector2(1, 3));
            // The test sees this collider disabled while the walk is under way and enabled again
            // at the end.
            zone.AddComponent<EdgeCollider2D>();
            zone.AddComponent<disable_collider>();
            // playOnAwake is off, so a system that is playing must have been started by the zone.
            ParticleSystem Fx(string name)
            {
                var fx = Obj(name, zone.transform).AddComponent<ParticleSystem>();
                fx.playOnAwake = false;
                return fx;
            }
            zone.AddComponent<ShowOrHide_Zone>().fadePicture = Obj("Cover", zone.transform).AddComponent<SpriteRenderer>();
            var back = Obj("Back").AddComponent<Animator>();
            // Gone and Shown have triggers both ways. The test expects Shown during the walk and
            // Gone afterwards.
            back.runtimeAnimatorController = Controller(new[] { "Gone", "Shown" }, new[] { "Materialize", "Dematerialize" }, new string[0])
                .AddTransition("Gone", "Shown", "Materialize").AddTransition("Shown", "Gone", "Dematerialize");
            zone.AddComponent<MainSceneMaterialization>().AnimatedBack = back;
            zone.AddComponent<runFXbyTrigger>().partSystems = new[] { Fx("Dust") };
            var smoke = zone.AddComponent<playSmoke>();
            var button = Obj("Button", zone.transform);
            button.AddComponent<Animation>();
            (smoke.button, smoke.buttonLight, smoke.smokeFx) = (button.AddComponent<SpriteRenderer>(), button.AddComponent<Light>(), Fx("Smoke").gameObject);
            var sparks = zone.AddComponent<PlayFxbyAnimationEvent>();
            (sparks.partsysPrefab, sparks._Fxlocator) = (EngineHost.Prefab(() => Obj("Spark").AddComponent<ParticleSystem>()), Obj("FxSpot", null, 5, 0));
            zone.AddComponent<Test_play_FX_onEnterCollider>();
            var leaf = Obj("Leaf", null, 6, 4);
            leaf.AddComponent<BoxCollider2D>();
            leaf.AddComponent<Rigidbody2D>();
            leaf.AddComponent<ShakedItem>();
        }

        [Fact]
        public void SceneEffects_FadeZonesAndEffectsFollowThePlayerAndThePointer()
        {
            Start();
            EngineHost.RegisterScene("Garden", () => { Level(); Garden(); });
            GameManager.SceneSwitcher.SwitchLevel("Garden");
            // The fade must first become fully opaque and then clear once Garden is active.
            Assert.True(RunUntil(() => Ui.Fade.Alpha == 1));
            Assert.True(RunUntil(() => EngineHost.ActiveScene == "Garden" && Ui.Fade.Alpha == 0));

            var zone = Find("Zone");
            var cover = Find("Cover").GetComponent<SpriteRenderer>();
            var back = Find("Back").GetComponent<Animator>();
            var smoke = Find("Smoke").GetComponent<ParticleSystem>();
            var light = Find("Button").GetComponent<Light>();
            var to = ScreenPoint(new Vector3(8, -2));
            EngineHost.Click(to.x, to.y);
            // The click spawns a click effect, which is gone by the time the zone effects have
            // been checked.
            Assert.NotNull(Find("ClickEffect(Clone)"));
            Assert.True(RunUntil(() => cover.color == Color.clear));
            Assert.True(back.GetCurrentAnimatorStateInfo(0).IsName("Shown"));
            Assert.False(zone.GetComponent<EdgeCollider2D>().enabled);
            Assert.True(Find("Dust").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(smoke.isPlaying && Find("Button").GetComponent<Animation>().isPlaying);
            Assert.Equal(Color.green, light.color);
            Assert.NotNull(Find("Spark(Clone)"));
            Assert.Null(Find("ClickEffect(Clone)"));

            // After arrival the cover is black again, the back is Gone, smoke stops and the light
            // turns red.
            Assert.True(RunUntil(() => Player.TargetReached));
            Assert.Equal(Color.black, cover.color);
            Assert.True(back.GetCurrentAnimatorStateInfo(0).IsName("Gone"));
            Assert.True(zone.GetComponent<EdgeCollider2D>().enabled);
            Assert.False(smoke.isPlaying);
            Assert.Equal(Color.red, light.color);

            zone.GetComponent<PlayFxbyAnimationEvent>().startFx();
            Assert.NotNull(Find("FxSpot").GetComponentInChildren<ParticleSystem>());

            var leaf = Find("Leaf");
            // Moving the pointer 100 pixels right across the leaf gives it a velocity of (5,0)
            // within one frame.
            PointAt(leaf);
            var p = Input.mousePosition;
            EngineHost.MovePointer(p.x + 100, p.y);
            EngineHost.Frame();
            Assert.Equal(new Vector2(5, 0), leaf.GetComponent<Rigidbody2D>().velocity);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
