// The engine's host part: builds the boot scene (build index 0) and the levels in code, in place of
// the engine's scene files, and registers them with the engine stand-in. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using LostInBardo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Example
{
    public static class World
    {
        /// <summary>
        /// These names key the scene registrations and also the doors' "_levelName" and the spawn
        /// points' FromScene, so they must match across all three uses.
        /// </summary>
        public const string BootScene = "Boot";
        public const string MainScene = "1_Act_MainScene";
        public const string CellarScene = "2_Act_Cellar";

        /// <summary>Item templates of InventoryData.Items, by id; made once per registration.</summary>
        public static Dictionary<string, ItemInteractive> Items { get; private set; }

        /// <summary>
        /// One mixer is made per Register and handed to the SoundDispatcher in BuildBoot.
        /// </summary>
        public static AudioMixer Mixer { get; private set; }

        /// <summary>
        /// Resets the engine stand-in, then registers the boot scene and the two levels. Levels
        /// registered after this get the next build indices.
        /// </summary>
        public static void Register(string prefsFolder, string feedbackUrl, bool quiet = false)
        {
            EngineHost.Reset(prefsFolder, quiet);
            EngineHost.SetScreen(1280, 720);
            Mixer = new AudioMixer { name = "Mixer" };
            // Items must exist before the boot scene is built, because BuildInventory copies
            // Items.Values into InventoryData.Items.
            Items = MakeItemTemplates();
            // Only the boot scene's builder needs the feedback URL, so it is captured in a lambda;
            // the levels pass their builder methods directly.
            EngineHost.RegisterScene(BootScene, () => BuildBoot(feedbackUrl));
            EngineHost.RegisterScene(MainScene, BuildMainScene);
            EngineHost.RegisterScene(CellarScene, BuildCellar);
        }

        #region Helpers

        /// <summary>
        /// worldPositionStays is false and the position is set afterwards as localPosition, so x, y
        /// and z are relative to the parent; without a parent they are world coordinates.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>A UI object: its Transform is a RectTransform.</summary>
        public static GameObject UiObj(string name, Transform parent, float x = 0, float y = 0, float z = 0, float width = 100, float height = 30)
        {
            // The RectTransform is added after creation, and width and height go into sizeDelta;
            // the default is 100 by 30.
            var go = Obj(name, parent, x, y, z);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            return go;
        }

        public static Text Label(string name, Transform parent, float x = 0, float y = 0, string localisationKey = null)
        {
            // Labels are 300 by 80; only with a key do they get LocalisableText, so labels built
            // without one keep text set by code, such as "(English)" or "Facebook".
            var text = UiObj(name, parent, x, y, 0, 300, 80).AddComponent<Text>();
            if (localisationKey != null) text.gameObject.AddComponent<LocalisableText>().Key = localisationKey;
            return text;
        }

        /// <summary>
        /// A 64 by 64 texture with the pivot at the centre; the name is the only thing telling one
        /// placeholder from another.
        /// </summary>
        public static Sprite Blank(string name) =>
            Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));

        /// <summary>
        /// Screen prints the current cursor's name, so these names, such as "DoorCursor", are what
        /// the transcript shows.
        /// </summary>
        public static Texture2D Cursor(string name) => new Texture2D(32, 32) { name = name };

        /// <summary>String boxes: each id with its ';'-separated localisation keys.</summary>
        public static BoxWithStrings Boxes(GameObject go, params (string id, string keys)[] boxes)
        {
            // An existing BoxWithStrings is reused, so a second call replaces both lists rather
            // than adding a component; index i of "_boxIds" pairs with index i of "_keys".
            var box = go.GetComponent<BoxWithStrings>() ?? go.AddComponent<BoxWithStrings>();
            EngineHost.Set(box, "_boxIds", boxes.Select(b => b.id).ToList());
            EngineHost.Set(box, "_keys", boxes.Select(b => b.keys).ToList());
            return box;
        }

        /// <summary>The two lines "&lt;id&gt;_1;&lt;id&gt;_2" that the strings file has for a box.</summary>
        public static (string, string) Box(string id) => (id, id + "_1;" + id + "_2");

        /// <summary>A scene item: a collider, a sprite and the item component, in front of the ground.</summary>
        public static T Item<T>(string name, string id, float x, float y, bool take = false, Transform parent = null) where T : ItemInteractive
        {
            // z -1 places items in front of the ground at z 1 and the player at z 0.
            var go = Obj(name, parent, x, y, -1);
            // The 1 by 1 collider is what lets the item receive the mouse events BaseItem handles.
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            go.AddComponent<SpriteRenderer>().sprite = Blank(name);
            var item = go.AddComponent<T>();
            item.Item_Id = id;
            item.Item_Interactive_Take = take;
            // The inventory sprite is a separate blank named by the id, not by the object.
            item.InventoryItemSprite = Blank(id);
            return item;
        }

        /// <summary>The walkable map of a level: a rectangle behind everything else.</summary>
        public static PolygonCollider2D Ground(float left, float bottom, float right, float top)
        {
            // Ground has no parent and sits at z 1, behind items and player.
            var go = Obj("Ground", null, 0, 0, 1);
            go.AddComponent<PolyNav2D>();
            var poly = go.AddComponent<PolygonCollider2D>();
            // Corners run bottom-left, bottom-right, top-right, top-left; Level passes (-10, -4,
            // 10, 1), giving a 20 by 5 walkable area.
            poly.points = new[] { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(right, top), new Vector2(left, top) };
            return poly;
        }

        /// <summary>Spawn points by the scene left, and the default one.</summary>
        public static SceneSettings Settings(Vector2 defaultSpawn, params (string fromScene, Vector2 at)[] spawns)
        {
            // The settings object sits at the origin, so its spawn children's local positions
            // equal their world positions.
            var go = Obj("SceneSettings");
            var settings = go.AddComponent<SceneSettings>();
            EngineHost.Set(settings, "_defaultSpawnPoint", Obj("SpawnDefault", go.transform, defaultSpawn.x, defaultSpawn.y).transform);
            // Each pair becomes a SpawnPoint named "SpawnFrom" plus the scene, e.g. (CellarScene,
            // (-7, -2)) gives "SpawnFrom2_Act_Cellar" at (-7, -2).
            EngineHost.Set(settings, "_spawnPoints", spawns.Select(s => new SceneSettings.SpawnPoint
            {
                FromScene = s.fromScene,
                SpawnPosition = Obj("SpawnFrom" + s.fromScene, go.transform, s.at.x, s.at.y).transform
            }).ToArray());
            return settings;
        }

        /// <summary>A door: walking onto it teleports to the level.</summary>
        public static T Door<T>(string name, string id, string level, float x, float y) where T : EnterTheDoor
        {
            // The door is a non-takeable ItemInteractive with Item_Interactive_Enter set, which
            // per BaseItem shows DoorCursor on hover; the EnterTheDoor component added next holds
            // the target level.
            var item = Item<ItemInteractive>(name, id, x, y);
            item.Item_Interactive_Enter = true;
            var door = item.gameObject.AddComponent<T>();
            EngineHost.Set(door, "_levelName", level);
            return door;
        }

        /// <summary>Every level opened on its own goes back to the boot scene.</summary>
        public static void LevelCommon() => Obj("StartFromLoadingScene").AddComponent<StartFromLoadingScene>();

        /// <summary>What every level has: the way back to the boot scene, the ground and the spawn points.</summary>
        public static SceneSettings Level(params (string fromScene, Vector2 at)[] spawns)
        {
            // Every level shares the same ground and the default spawn (0, -2), the same spot
            // BuildPlayer starts the player on.
            LevelCommon();
            Ground(-10, -4, 10, 1);
            return Settings(new Vector2(0, -2), spawns);
        }

        public static RuntimeAnimatorController Controller(string[] states, string[] triggers, string[] bools)
        {
            // States come first, then triggers and bools as parameters; the controller is returned
            // so calls can chain AddTransition, as BuildInventory does.
            var controller = new RuntimeAnimatorController();
            foreach (var s in states) controller.AddState(s);
            foreach (var t in triggers) controller.AddParameter(t, AnimatorControllerParameterType.Trigger);
            foreach (var b in bools) controller.AddParameter(b, AnimatorControllerParameterType.Bool);
            return controller;
        }

        /// <summary>Where a world point shows on the screen, through the main camera.</summary>
        public static Vector2 ScreenPoint(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>Where an object shows on the screen: a UI object through its canvas's camera, others through the main camera.</summary>
        public static Vector2 ScreenPoint(GameObject target)
        {
            // UI objects must go through the canvas's UI camera, which sits far from the levels;
            // the main camera would give a point unrelated to where they show.
            var canvas = target.GetComponentInParent<Canvas>();
            return canvas != null ? canvas.worldCamera.WorldToScreenPoint(target.transform.position) : ScreenPoint(target.transform.position);
        }

        #endregion

        /// <summary>
        /// Templates are built through EngineHost.Prefab and keyed by Item_Id; the four ids are
        /// distinct, so ToDictionary gets no duplicate key.
        /// </summary>
        static Dictionary<string, ItemInteractive> MakeItemTemplates() => EngineHost.Prefab(() =>
        {
            // The note's poster is a 600 by 400 UI object with no parent, handed to the note's
            // "Poster" field.
            var poster = UiObj("DemoNotePoster", null, 0, 0, 0, 600, 400);
            poster.AddComponent<Image>().sprite = Blank("DemoNotePoster");
            var note = Item<ItemPoster>("01_Kit_DemoNote", "01_Kit_DemoNote", 0, 0, true);
            EngineHost.Set(note, "Poster", poster);
            var stone = Item<ItemInteractive>("02_Kit_Stone", "02_Kit_Stone", 0, 0, true);
            // Stone and stick get the box named like BaseItem.DefaultExamineStringBox, so Examine
            // and the eye cursor work on them; note and sling have no BoxWithStrings, so examining
            // them says nothing.
            Boxes(stone.gameObject, Box("SaySomethingAboutItem"));
            var stick = Item<ItemInteractive>("03_Kit_Stick", "03_Kit_Stick", 0, 0, true);
            Boxes(stick.gameObject, Box("SaySomethingAboutItem"));
            var sling = Item<ItemInteractive>("04_Kit_Sling", "04_Kit_Sling", 0, 0, true);
            // The sling names stone as Mother and stick as Father in its Parents.
            sling.Parents = new RecieptParents { Mother = stone, Father = stick };
            return new[] { note, stone, stick, sling }.ToDictionary(i => i.Item_Id);
        });

        #region Boot scene

        static void BuildBoot(string feedbackUrl)
        {
            // Every other boot object hangs under this root; GameEntryPoint's "_sceneName" names
            // MainScene.
            var root = Obj("LevelManager");
            var entry = root.AddComponent<GameEntryPoint>();
            EngineHost.Set(entry, "_sceneName", MainScene);
            root.AddComponent<GameManager>();
            root.AddComponent<PlayerSpawnPosition>();

            var mainCamera = Obj("MainCamera", root.transform, 0, 4, -10);
            // The tag is what lets Camera.main, used by ScreenPoint, find this camera.
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>().orthographicSize = 5;

            var player = BuildPlayer(root.transform);

            Obj("SoundDispatcher", root.transform).AddComponent<SoundDispatcher>();
            // The dispatcher is fetched back to set its private fields; the linear curve maps 0 to
            // -80 and 1 to 0, so 0.5 gives -40.
            var sound = root.GetComponentInChildren<SoundDispatcher>();
            EngineHost.Set(sound, "_mixer", Mixer);
            EngineHost.Set(sound, "_volumeDistribution", AnimationCurve.Linear(0, -80, 1, 0));
            Obj("SaveSystem", root.transform).AddComponent<SaveSystem>();
            Obj("SceneSwitcher", root.transform).AddComponent<SceneSwitcher>();
            Obj("CameraController", root.transform).AddComponent<CameraController>();

            var ui = Obj("InterfaceManager", root.transform);
            var im = ui.AddComponent<InterfaceManager>();
            var inventory = ui.AddComponent<InventoryData>();

            // The UI lives far from the levels, seen by its own camera: one pixel is one unit.
            var uiCamera = Obj("UICamera", root.transform, 0, 10000, -10).AddComponent<Camera>();
            // 360 is half the 720-pixel screen height, so the view is 720 units tall and the
            // canvas centre shows at (640, 360); Description at canvas (0, 230) shows at (640,
            // 590).
            uiCamera.orthographicSize = 360;
            var canvasGo = UiObj("Canvas", uiCamera.transform, 0, 0, 10, 1280, 720);
            canvasGo.AddComponent<Canvas>().worldCamera = uiCamera;
            var canvas = canvasGo.transform;

            // Canvas children's z values order them from the UI camera: MainMenu -6, FeedbackForm
            // -5, DraggedItem -4, Posters -3, DimBackground -2, SceneBlocker -1, InventoryPanel 0,
            // Fade 4.
            UiObj("Posters", canvas, 0, 0, -3, 1280, 720);
            var dim = UiObj("DimBackground", canvas, 0, 0, -2, 1280, 720);
            dim.AddComponent<Image>().color = new Color(0, 0, 0, 0.6f);
            // DimBackground starts hidden and becomes InterfaceManager's "SemiTransparentUiBG";
            // Screen lists it as open while it is active.
            dim.SetActive(false);
            // The blocker's collider covers the whole canvas and is handed to InterfaceManager as
            // "_sceneBlockingCollider".
            var blocker = UiObj("SceneBlocker", canvas, 0, 0, -1, 1280, 720).AddComponent<BoxCollider2D>();

            var fade = UiObj("Fade", canvas, 0, 0, 4, 1280, 720);
            fade.AddComponent<Image>().color = Color.black;
            var fader = fade.AddComponent<FadeInOut>();
            // Fading in and out take 0.5 seconds each.
            EngineHost.Set(fader, "_fadeInTime", 0.5f);
            EngineHost.Set(fader, "_fadeOutTime", 0.5f);

            var mainBubble = Label("MainBubble", canvas);
            var npcBubble = Label("NpcBubble", canvas);
            var dragged = UiObj("DraggedItem", canvas, 0, 0, -4, 64, 64);
            dragged.AddComponent<Image>();
            var combineFx = UiObj("CombineFx", dragged.transform).AddComponent<ParticleSystem>();
            // playOnAwake is off, so the effect does not play when built.
            combineFx.playOnAwake = false;
            dragged.AddComponent<playInventoryCombineFX>().combineFx = combineFx;
            // The count sits at (20, -20) on the 64 by 64 dragged image, the same offset a cell's
            // Count label uses.
            var draggedCount = Label("DraggedCount", dragged.transform, 20, -20);

            var description = UiObj("Description", canvas, 0, 230);
            var descriptionName = Label("DescriptionName", description.transform, 0, 20);
            var descriptionText = Label("DescriptionText", description.transform, 0, -20);

            BuildInventory(canvas, inventory);
            // The description block sits above the inventory at canvas (0, 230).
            inventory.Description = description;
            inventory.DescriptionItemName = descriptionName;
            inventory.DescriptionText = descriptionText;
            var feedback = BuildFeedbackForm(canvas, feedbackUrl);
            var menu = BuildMainMenu(canvas);

            // The InterfaceManager object gets three boxes, ItemMax, Inventory_is_Full and
            // I_Cant_Do_It, each with its two lines.
            Boxes(ui, Box("ItemMax"), Box("Inventory_is_Full"), Box("I_Cant_Do_It"));
            im.MainCursor = Cursor("MainCursor");
            im.MainCursorWithEye = Cursor("MainCursorWithEye");
            im.DisabledCursor = Cursor("DisabledCursor");
            im.DoorCursor = Cursor("DoorCursor");
            // Fields are named by string, so a renamed field in InterfaceManager would not be
            // caught by the compiler here.
            EngineHost.Set(im, "_draggedObject", dragged.GetComponent<Image>());
            EngineHost.Set(im, "_defaultSprite", Blank("Empty"));
            EngineHost.Set(im, "_playerController", player);
            EngineHost.Set(im, "SemiTransparentUiBG", dim);
            EngineHost.Set(im, "_mainBubble", mainBubble);
            EngineHost.Set(im, "_npcBubble", npcBubble);
            EngineHost.Set(im, "_timeToDisplay", 3f);
            EngineHost.Set(im, "_sceneBlockingCollider", blocker);
            EngineHost.Set(im, "_mainBubbleColor", Color.white);
            EngineHost.Set(im, "_npcBubbleColor", new Color(1, 0.8f, 0.4f));
            EngineHost.Set(im, "_draggedObjectCounter", draggedCount);
            // Both effects are built through EngineHost.Prefab; the click effect carries
            // SelfDestroyAfterTime with a timer of 0.5.
            EngineHost.Set(im, "lastItemFX", EngineHost.Prefab(() => Obj("LastItemFx").AddComponent<ParticleSystem>()));
            EngineHost.Set(im, "pointerFX", EngineHost.Prefab(() =>
            {
                var fx = Obj("ClickEffect");
                fx.AddComponent<ParticleSystem>();
                fx.AddComponent<SelfDestroyAfterTime>().timer = 0.5f;
                return fx;
            }));
            EngineHost.Set(im, "CameraUi", uiCamera);
            EngineHost.Set(im, "_feedbackForm", feedback);
            // These two are public fields and are set directly rather than through EngineHost.Set.
            im._invData = inventory;
            im._mainMenuCanvas = menu;
        }

        static PlayerController BuildPlayer(Transform root)
        {
            // The player starts at (0, -2), the levels' default spawn; the agent's maxSpeed and
            // moveSpeed are both 3.5.
            var go = Obj("Player", root, 0, -2, 0);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<PolyNavAgent>().maxSpeed = 3.5f;
            var body = Obj("PlayerBody", go.transform);
            body.AddComponent<SpriteRenderer>().sprite = Blank("Player");
            var controller = Controller(new[] { "idle", "walk" },
                new[] { "walking_up", "walking_down", "StartWarmUpHands", "Skip" }, new[] { "walking", "walking_vertical", "Talking" });
            // idle goes to walk on the "walking" bool, and walk goes back to idle on the same bool
            // given with false.
            controller.AddTransition("idle", "walk", "walking").AddTransition("walk", "idle", "walking", false);
            // The Animator and sprite are on the PlayerBody child, which is also pc.player and
            // pc.playerMain.
            body.AddComponent<Animator>().runtimeAnimatorController = controller;
            var pc = go.AddComponent<PlayerController>();
            pc.player = body;
            pc.playerMain = body.transform;
            pc.BubbleLocator = Obj("BubbleLocator", go.transform, 0, 2.5f).transform;
            pc.moveSpeed = 3.5f;
            return pc;
        }

        static void BuildInventory(Transform canvas, InventoryData data)
        {
            var panel = UiObj("InventoryPanel", canvas, 0, 0, 0, 1280, 720);
            // The panel is tagged "Inventory" and shown or hidden by the Inventory_Show and
            // Inventory_Hide triggers.
            panel.tag = "Inventory";
            panel.AddComponent<CanvasGroup>();
            panel.AddComponent<Animator>().runtimeAnimatorController =
                Controller(new[] { "Hidden", "Shown" }, new[] { "Inventory_Show", "Inventory_Hide" }, new string[0])
                    .AddTransition(null, "Shown", "Inventory_Show").AddTransition(null, "Hidden", "Inventory_Hide");
            // CellsRoot at (-150, 300) and Arrows at (0, 300) share a height; inside Arrows the
            // left arrow is at -210 and the right at 240.
            var cellsRoot = UiObj("CellsRoot", panel.transform, -150, 300);

            var arrows = UiObj("Arrows", panel.transform, 0, 300);
            foreach (var right in new[] { false, true })
            {
                var arrow = UiObj(right ? "ArrowRight" : "ArrowLeft", arrows.transform, right ? 240 : -210, 0, 0, 40, 40);
                arrow.AddComponent<Image>();
                arrow.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
                var ia = arrow.AddComponent<InventoryArrow>();
                EngineHost.Set(ia, "_rightArrow", right);
                EngineHost.Set(ia, "_defaultImage", Blank("Arrow"));
                EngineHost.Set(ia, "_highLightImage", Blank("ArrowHighlight"));
                EngineHost.Set(ia, "_pressedImage", Blank("ArrowPressed"));
            }

            var cell = EngineHost.Prefab(() =>
            {
                // Each cell is 56 by 56 with a collider of the same size, a 56 by 56 icon and a
                // Count label.
                var go = UiObj("Cell", null, 0, 0, 0, 56, 56);
                go.AddComponent<BoxCollider2D>().size = new Vector2(56, 56);
                var icon = UiObj("Icon", go.transform, 0, 0, 0, 56, 56);
                icon.AddComponent<Image>();
                icon.AddComponent<Animator>().runtimeAnimatorController = Controller(new[] { "Idle" },
                    new[] { "IsInInventory", "ItemBump", "ItemDragged", "UseItem", "DescriptionIsOn" }, new[] { "DescriptionON", "WasDragged" });
                Label("Count", go.transform, 20, -20);
                go.AddComponent<InventoryCell>();
                return go;
            });
            // Six cells are visible at once, with a cell width setting of 60.
            EngineHost.Set(data, "_cellsWidth", 60);
            EngineHost.Set(data, "_visibleCellsCount", 6);
            // Both curves are flat: Linear(0, 0, 1, 0) gives 0 at every time from 0 to 1.
            EngineHost.Set(data, "_cellPosAnimCurve", AnimationCurve.Linear(0, 0, 1, 0));
            EngineHost.Set(data, "_cellScaleAnimCurve", AnimationCurve.Linear(0, 0, 1, 0));
            EngineHost.Set(data, "_cellsRoot", cellsRoot.transform);
            EngineHost.Set(data, "_cellObject", cell);
            EngineHost.Set(data, "_arrows", arrows);
            // The templates list comes from the dictionary's values, not in a guaranteed order.
            data.Items = Items.Values.ToList();
        }

        static FeedbackSender BuildFeedbackForm(Transform canvas, string url)
        {
            // The form's own collider is the backdrop around the panel: a left click on it closes the form.
            var form = UiObj("FeedbackForm", canvas, 0, 0, -5, 1280, 720);
            form.AddComponent<BoxCollider2D>().size = new Vector2(1280, 720);
            // The panel sits one unit nearer the UI camera than the form, and its own 400 by 300
            // collider covers the middle of the backdrop.
            var panel = UiObj("FeedbackPanel", form.transform, 0, 0, -1, 400, 300);
            panel.AddComponent<BoxCollider2D>().size = new Vector2(400, 300);
            Label("FeedbackTitle", panel.transform, 0, 120, "Feedback_Title");
            var input = UiObj("FeedbackInput", panel.transform, 0, 0, 0, 360, 160).AddComponent<InputField>();
            var send = UiObj("FeedbackSend", panel.transform, 0, -120).AddComponent<Button>();
            Label("FeedbackSendLabel", send.transform, 0, 0, "Feedback_Send");
            var sender = form.AddComponent<FeedbackSender>();
            EngineHost.Set(sender, "_input", input);
            EngineHost.Set(sender, "_button", send);
            EngineHost.Set(sender, "_url", url);
            // Send calls SendEmail; the form starts inactive, and Screen lists it as open only
            // once it is shown.
            send.onClick.AddListener(sender.SendEmail);
            form.SetActive(false);
            return sender;
        }

        static Button MenuButton(string name, Transform parent, float y, string key, Action onClick)
        {
            var button = UiObj(name, parent, 0, y).AddComponent<Button>();
            Label(name + "Label", button.transform, 0, 0, key);
            // A null key gives a label without LocalisableText, whose text the caller sets, as the
            // Facebook and Steam buttons do.
            button.onClick.AddListener(() => onClick());
            return button;
        }

        static CanvasGroup BuildMainMenu(Transform canvas)
        {
            // The menu stays active at boot, so Screen lists "MainMenu" as open at the start; its
            // CanvasGroup becomes InterfaceManager's _mainMenuCanvas.
            var go = UiObj("MainMenu", canvas, 0, 0, -6, 1280, 720);
            var group = go.AddComponent<CanvasGroup>();
            var view = go.AddComponent<MainMenuView>();
            var m = go.transform;

            // Every side view (version, save, load, settings, credits) sits at (300, 0) and starts
            // inactive, so they share one spot.
            var version = UiObj("VersionView", m, 300, 0);
            var versionView = version.AddComponent<VersionView>();
            EngineHost.Set(versionView, "_versionText", Label("VersionText", version.transform, 0, 20));
            EngineHost.Set(versionView, "_dateText", Label("VersionDate", version.transform, 0, -20));
            version.SetActive(false);

            SaveLoadView SlotView(string name, string prefix)
            {
                var v = UiObj(name, m, 300, 0);
                var slots = v.AddComponent<SaveLoadView>();
                var texts = new List<Text>();
                for (int i = 0; i <= 3; i++)
                {
                    // The copy is needed because a lambda capturing the for variable would see its
                    // final value, so every button would pass 4; slot 0's label becomes
                    // "_autosave", slots 1 to 3 go to "_saveButtons", at y 120, 60, 0 and -60.
                    int slot = i;
                    var b = UiObj(prefix + i, v.transform, 0, 120 - 60 * i).AddComponent<Button>();
                    b.onClick.AddListener(() => slots.SaveSystemActon(slot));
                    var label = Label(prefix + i + "Label", b.transform);
                    if (i > 0) texts.Add(label);
                    else EngineHost.Set(slots, "_autosave", label);
                }
                EngineHost.Set(slots, "_saveButtons", texts);
                v.SetActive(false);
                return slots;
            }
            // Save and load views are built the same way and differ only in names, such as
            // SaveSlot0 against LoadSlot0.
            var saveView = SlotView("SaveView", "SaveSlot");
            var loadView = SlotView("LoadView", "LoadSlot");

            var settings = UiObj("SettingsView", m, 300, 0);
            Label("MusicLabel", settings.transform, 0, 60, "Menu_Music");
            var music = UiObj("MusicSlider", settings.transform, 0, 40).AddComponent<Slider>();
            Label("SoundLabel", settings.transform, 0, 0, "Menu_Sound");
            var sfx = UiObj("SoundSlider", settings.transform, 0, -20).AddComponent<Slider>();
            var fullscreen = UiObj("FullscreenToggle", settings.transform, 0, -60).AddComponent<Toggle>();
            Label("FullscreenLabel", fullscreen.transform, 0, 0, "Menu_Fullscreen");
            var settingsView = settings.AddComponent<SettingsView>();
            EngineHost.Set(settingsView, "_musicVolume", music);
            EngineHost.Set(settingsView, "_soundVolume", sfx);
            EngineHost.Set(settingsView, "_fullscreenToggle", fullscreen);
            settings.SetActive(false);

            var credits = Label("Credits", m, 300, 0, "Menu_Credits_Text").gameObject;
            credits.SetActive(false);

            // Nine buttons stack 50 apart from y 200 down to -200: new game, save, load, settings,
            // credits, language, Facebook, Steam and exit.
            MenuButton("NewGameButton", m, 200, "Menu_NewGame", view.OnNewGame);
            var save = MenuButton("SaveButton", m, 150, "Menu_Save", view.OnSave);
            var load = MenuButton("LoadButton", m, 100, "Menu_Load", view.OnLoad);
            MenuButton("SettingsButton", m, 50, "Menu_Settings", view.OnSettings);
            MenuButton("CreditsButton", m, 0, "Menu_Credits", view.OnCredits);
            var language = MenuButton("LanguageButton", m, -50, "Menu_Language", view.OnLanguage);
            var languageText = Label("LanguageValue", language.transform, 120, 0);
            languageText.text = "(English)";
            MenuButton("FacebookButton", m, -100, null, view.OnFacebook).GetComponentInChildren<Text>().text = "Facebook";
            MenuButton("SteamButton", m, -150, null, view.OnSteam).GetComponentInChildren<Text>().text = "Steam";
            var exit = UiObj("ExitButton", m, 0, -200).AddComponent<Button>();
            Label("ExitButtonLabel", exit.transform, 0, 0, "Menu_Exit");
            // Exit does not go through MenuButton; its click is wired straight to an
            // ExitApplication component on the button itself.
            exit.onClick.AddListener(exit.gameObject.AddComponent<ExitApplication>().ExitApp);

            EngineHost.Set(view, "SaveView", saveView);
            EngineHost.Set(view, "LoadView", loadView);
            EngineHost.Set(view, "_settingsView", settingsView);
            EngineHost.Set(view, "_versionView", versionView);
            EngineHost.Set(view, "_credits", credits);
            EngineHost.Set(view, "_langButtonText", languageText);
            EngineHost.Set(view, "_saveGameButton", save);
            EngineHost.Set(view, "_loadBGameutton", load);
            return group;
        }

        #endregion

        #region Levels

        static void BuildMainScene()
        {
            // Arriving from the cellar spawns at (-7, -2), one unit from CellarDoor at (-8, -2);
            // other arrivals use the default (0, -2).
            Level((CellarScene, new Vector2(-7, -2)));

            var stone = Item<ItemInteractive>("Stone", "02_Kit_Stone", -4, -1, true);
            stone.HowMany = 2;
            // The stone's OnTaken lines carry its id in their keys, while the stick's come from
            // Box("OnTaken"): "OnTaken_1;OnTaken_2".
            Boxes(stone.gameObject, ("OnTaken", "02_Kit_Stone_OnTaken_1;02_Kit_Stone_OnTaken_2"), Box("SaySomethingAboutItem"));
            var stick = Item<ItemInteractive>("Stick", "03_Kit_Stick", 3, -1.5f, true);
            Boxes(stick.gameObject, Box("OnTaken"), Box("SaySomethingAboutItem"));
            // The board has no BoxWithStrings, so per BaseItem its hover shows no eye cursor.
            Item<FeedbackItem>("FeedbackBoard", "05_Kit_Feedback", -6, 2);

            // Unlike Door, this door is built by hand: a 1 by 2 collider, a SpriteRenderer with no
            // sprite yet, the open and closed sprites with their name ids, and a LoadingDoor that
            // leads to the cellar.
            var loadingDoor = Obj("LoadingDoor", null, 7, -1, -1);
            loadingDoor.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            loadingDoor.AddComponent<SpriteRenderer>();
            var doorItem = loadingDoor.AddComponent<LoadingDoorItem>();
            doorItem.Item_Interactive_Enter = true;
            EngineHost.Set(doorItem, "_openDoorSprite", Blank("DoorOpen"));
            EngineHost.Set(doorItem, "_closeDoorSprite", Blank("DoorClosed"));
            EngineHost.Set(doorItem, "_doorNameOpenId", "LoadingDoor_Open");
            EngineHost.Set(doorItem, "_doorNameCloseId", "LoadingDoor_Close");
            EngineHost.Set(loadingDoor.AddComponent<LoadingDoor>(), "_levelName", CellarScene);

            // The main scene thus has two ways into the cellar.
            Door<EnterTheDoor>("CellarDoor", "06_Kit_Door_Cellar", CellarScene, -8, -2);
        }

        static void BuildCellar()
        {
            // Arriving from the main scene spawns at (6, -2), two units from KitchenDoor at (8,
            // -2); the cellar holds no items.
            Level((MainScene, new Vector2(6, -2)));
            Door<EnterTheDoor>("KitchenDoor", "07_Kit_Door_Kitchen", MainScene, 8, -2);
        }

        #endregion
    }
}
