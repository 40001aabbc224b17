using System.Collections;
using System.Linq;
using Cinemachine;
using Game;
using Newtonsoft.Json.Linq;
using Platformer;
using School;
using SimpleInputNamespace;
using Sounds;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Utils;

/// <summary>
/// The world game: the start canvas's world panels (level list, settings, mission), and the scenes the levels data
/// names — each level with its player, beads, chests, traps, falls and HUD, and the history scene shown before it.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Stands in for the history scene's story (a timeline in the editor, not in the code): it plays for a while,
    /// then the level named by HistoryManager loads.
    /// </summary>
    public sealed class Story : MonoBehaviour
    {
        public float seconds = 5f;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(seconds);
            GameHelper.SceneLoad(HistoryManager.sceneName);
        }
    }

    /// <summary>Stands in for the Dungeon's potion (a scene object, its script not in the code): walking into it gives the potion.</summary>
    public sealed class Potion : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player"))
                return;
            gameObject.SetActive(false);
            GameManager.I.scaleGrandPa.OnButton(true);
        }
    }

    /// <summary>The quality levels, as the settings' and the debug panel's lists name them.</summary>
    static readonly string[] Qualities = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

    static partial void DressWorldPanels(Transform canvas)
    {
        // The world shows the loading panel over the level list and the trap (Show<UILoadingPanel>), not instead.
        canvas.GetComponentInChildren<UILoadingPanel>(true).hideOthers = false;
        var levels = canvas.GetComponentInChildren<AllLevelsPanel>(true);
        if (levels != null)
        {
            var scroll = Add<ScrollRect>("Scroll", levels.transform);
            scroll.content = Node("Content", scroll.transform).GetComponent<RectTransform>();
            levels.content = scroll.content;
            levels.horizontalScrollSnap = scroll.gameObject.AddComponent<HorizontalScrollSnap>();
            levels.levelItemPrefab = Prefab(() =>
            {
                var view = Add<LevelItemView>("Level", null);
                view.playButton = Button("Play", view.transform);
                view.playText = Label("Text", view.playButton.transform);
                view.soonButton = Button("Soon", view.transform);
                view.soonButtonText = Label("Text", view.soonButton.transform);
                view.cardImage = Add<Image>("Card", view.transform);
                view.cardLock = Label("CardLock", view.transform, "card not earned yet").gameObject;
                return view;
            });
        }
        WorldSettings(canvas);
        var mission = Hidden(Add<MissionPanel>("MissionPanel", canvas));
        mission.text = Label("Text", mission.transform);
        Button("Back", mission.transform, "Back");
        var browser = Hidden(Add<BrowserPanel>("BrowserPanel", canvas));
        browser.content = browser.transform;
        browser.browserPrefab = Prefab(() => Add<BrowserHelper>("Browser", null));
    }

    /// <summary>The world settings: tabs of sound, controls and screen, each toggle and list wired to its handler.</summary>
    static void WorldSettings(Transform canvas)
    {
        var panel = Hidden(Add<SettingsPanel>("SettingsPanel", canvas));
        panel.settingButtons = Node("Sections", panel.transform);
        foreach (string section in new[] { "Sound", "Controls", "Screen" })
            Button(section, panel.settingButtons.transform, section);
        panel.settingsTabs = new[] { "SoundTab", "ControlsTab", "ScreenTab" }.Select(tab => Hidden(Node(tab, panel.transform).transform).gameObject).ToArray();
        Transform sound = panel.settingsTabs[0].transform, controls = panel.settingsTabs[1].transform, screen = panel.settingsTabs[2].transform;
        Toggle WiredToggle(string name, Transform parent, string handler, string label)
        {
            var toggle = Toggle(name, parent);
            Label("Text", toggle.transform, label);
            toggle.onValueChanged.AddPersistentListener(panel, handler);
            return toggle;
        }
        panel.musicToggle = WiredToggle("MusicOn", sound, nameof(SettingsPanel.MusicOnChanged), "Music");
        panel.volumeImage = Add<Image>("MusicVolume", sound);
        panel.soundToggle = WiredToggle("SoundsOn", sound, nameof(SettingsPanel.SoundOnChanged), "Sounds");
        panel.soundsImage = Add<Image>("SoundVolume", sound);
        panel.invereseX = WiredToggle("InvertX", controls, nameof(SettingsPanel.InverseXOnChanged), "Invert X");
        panel.invereseY = WiredToggle("InvertY", controls, nameof(SettingsPanel.InverseYOnChanged), "Invert Y");
        panel.languageText = Label("Language", screen);
        panel.vSyncText = Label("FrameRate", screen);
        panel.qualityDropdown = Add<Dropdown>("Quality", screen);
        panel.qualityDropdown.AddOptions(Qualities.ToList());
        panel.qualityDropdown.onValueChanged.AddPersistentListener(panel, nameof(SettingsPanel.ChangeQualityLevel));
        Button("Apply", panel.transform, "Apply");
        Button("Home", panel.transform, "Home");
    }

    static partial void RegisterLevels()
    {
        foreach (JToken level in JObject.Parse(Resources.Load<TextAsset>("Levels/_Levels").text)["levels"])
        {
            string history = (string)level["historyScene"];
            UnityEngine.SceneManagement.SceneManager.Register((string)level["scene"], BuildLevel);
            if (!string.IsNullOrEmpty(history))
                UnityEngine.SceneManagement.SceneManager.Register(history, () => BuildHistory((string)level["worldNameKey"]));
        }
    }

    /// <summary>The story before a level: its canvas (the loading panel hides there) and the story itself.</summary>
    static void BuildHistory(string worldNameKey)
    {
        Transform canvas = BuildPanelCanvas("UI");
        var story = Add<Story>("Story", canvas);
        Label("Text", story.transform, "The story of " + AppManager.GetLangString(worldNameKey));
        canvas.GetComponent<UIPanelManager>().defaultPanels = new UIPanel[0];
    }

    /// <summary>
    /// A level: the managers, the camera, the player, twelve bead parts, three chests opened in turn, two traps, lava,
    /// a teleport and a checkpoint (and in the Dungeon the potion), the sounds, and the level's canvas.
    /// </summary>
    static void BuildLevel()
    {
        var game = Add<GameManager>("Game", null, false);
        game.gameObject.AddComponent<InputHelper>();
        var timer = game.gameObject.AddComponent<Timer>();
        var settings = game.gameObject.AddComponent<PlatformerSettings>();
        settings.needParts = 4;
        settings.needBeads = 1;
        var map = game.gameObject.AddComponent<MapManager>();

        var camera = Add<Camera>("MainCamera", null, false);
        game.cinemachineBrain = camera.gameObject.AddComponent<CinemachineBrain>();
        var lockLight = Node("LockLight", camera.transform, false);
        lockLight.SetActive(false);
        camera.gameObject.AddComponent<CameraManager>().lockLight = lockLight;
        game.CinemachineFreeLook = Add<CinemachineFreeLook>("FreeLook", null, false);
        map.mainCamera = camera;
        map.mapCamera = Add<Camera>("MapCamera", null, false);
        map.mapCamera.enabled = false;
        map.floor = Node("Floor", null, false);
        map.renderTexture = new RenderTexture(256, 256, 24);

        var player = Add<ThirdPersonCharacter>("Player", null, false);
        player.tag = "Player";
        player.transform.position = Vector3.up;
        player.gameObject.AddComponent<Collider>();
        player.gameObject.AddComponent<Rigidbody>();
        Bullet Shot(string name, TypeBullet type) => Prefab(() =>
        {
            var bullet = Add<Bullet>(name, null, false);
            bullet.typeBullet = type;
            return bullet;
        });
        var bullets = new[] { Shot("Shot", TypeBullet.Default), Shot("IceShot", TypeBullet.Cold) };
        player.bulletPref = bullets[0];
        game.soundController = player.gameObject.AddComponent<SoundController>();
        Set(game.soundController, "clips", Enumerable.Range(0, 8).Select(i => AudioClip.Create("Effect" + i, 2400, 1, 8000, false)).ToArray());
        foreach (string volume in new[] { "Volume", "JumpVolume", "TossVolume", "HitVolume" })
        {
            Set(game.soundController, "min" + volume, 0.5f);
            Set(game.soundController, "max" + volume, 1f);
        }
        game.scaleGrandPa = player.gameObject.AddComponent<ScaleGrandPa>();
        var changeBullets = player.gameObject.AddComponent<ChangeBullets>();

        var audio = Add<AudioManager>("Audio", null, false);
        foreach (SoundType type in System.Enum.GetValues(typeof(SoundType)))
        {
            var source = Add<AudioSource>(type.ToString(), audio.transform, false);
            source.clip = AudioClip.Create(type.ToString(), 4000, 1, 8000, false);
        }
        audio.musicSource = audio.transform.Find("Music").GetComponent<AudioSource>();

        var level = Add<LevelManager>("Level", null, false);
        for (int i = 1; i <= 12; i++)
        {
            var bead = Add<CollectItem>("Bead" + i, level.transform, false);
            bead.gameObject.AddComponent<Collider>();
            bead.transform.position = new Vector3(3 * i, 1, i % 2 == 0 ? 4 : -4);
        }
        foreach (Vector3 place in new[] { new Vector3(10, 0, 10), new Vector3(-10, 0, 10), new Vector3(0, 0, -15) })
        {
            var chest = Add<Chest>("Chest" + (level.chests.Count + 1), level.transform, false);
            chest.transform.position = place;
            chest.lockTransform = Node("LockPlace", chest.transform, false).transform;
            level.chests.Add(chest);
        }
        var particles = Prefab(() => Add<ParticleSystem>("Sparks", null, false));
        for (int i = 1; i <= 2; i++)
        {
            var trap = Add<Trap>("Trap" + i, level.transform, false);
            trap.gameObject.AddComponent<Collider>();
            trap.transform.position = new Vector3(5 * (3 - 2 * i), 0, 5);
            trap.particlesPrefab = particles.gameObject;
            trap.trapRenderer = trap.gameObject.AddComponent<MeshRenderer>();
        }
        PlayerTeleport Fall(string name, TeleportMode mode, Vector3 place)
        {
            var fall = Add<PlayerTeleport>(name, level.transform, false);
            fall.gameObject.AddComponent<Collider>();
            fall.transform.position = place;
            Set(fall, "mode", mode);
            return fall;
        }
        Fall("Lava", TeleportMode.Lava, new Vector3(0, -2, 20));
        var exit = Node("TeleportExit", level.transform, false);
        exit.transform.position = new Vector3(30, 1, 30);
        Set(Fall("Teleport", TeleportMode.Standart, new Vector3(20, 0, 0)), "respawn", exit);
        var checkpoint = Add<RespawnController>("Checkpoint", level.transform, false);
        checkpoint.gameObject.AddComponent<Collider>();
        checkpoint.transform.position = new Vector3(15, 1, 15);
        if (AppManager.I.currentLevelData.name == "Dungeon")
            Add<Potion>("Potion", level.transform, false).gameObject.AddComponent<Collider>();

        var markers = Add<MarkersManager>("MarkerManager", null, false);
        markers.markersTransform = Node("Markers", player.transform, false).transform;
        markers.markerPrefab = Prefab(() =>
        {
            var marker = Add<PlayerMarker>("Arrow", null, false);
            marker.markerRenderer = marker.gameObject.AddComponent<SpriteRenderer>();
            return marker;
        });
        game.lockPrefab = Prefab(Lock);

        Transform canvas = BuildPanelCanvas("UI");
        canvas.GetComponentInChildren<UILoadingPanel>(true).hideOthers = false;
        canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        var hud = Hud(canvas, game, settings, timer, changeBullets, bullets);
        LevelPanels(canvas, hud);
        DressGalleryPanels(canvas);
        canvas.GetComponent<UIPanelManager>().defaultPanels = new UIPanel[] { hud };
    }

    /// <summary>
    /// The chest's combination lock: six abacus columns of seven beads (the second and third only lend their places),
    /// the sum on a small canvas of its own, and the touch handler (with its camera and plane) that makes the beads clickable.
    /// </summary>
    static LockController Lock()
    {
        var lk = Add<LockController>("Lock", null, false);
        lk.abacusColumns = Enumerable.Range(1, 6).Select(c =>
        {
            var column = Add<AbacusColumn>("Column" + c, lk.transform, false);
            column.animSpeed = 15f;
            column.transform.localPosition = Vector3.right * c;
            column.top2bottomItems = Enumerable.Range(0, 7).Select(k =>
            {
                var bead = Add<Collider>("C" + c + "B" + k, column.transform, false).gameObject.AddComponent<AbacusKnuckle>();
                bead.gameObject.layer = LayerMask.NameToLayer("Abacus");
                bead.transform.localPosition = Vector3.up * k;
                bead.gameObject.AddComponent<MeshRenderer>();
                return bead;
            }).ToArray();
            return column;
        }).ToArray();
        lk.displayText = Label("Sum", Canvas("LockDisplay", lk.transform).transform);
        lk.defaultMat = new Material(Shader.Find("Default"));
        lk.coloredMat = new Material(Shader.Find("Right"));
        lk.errorMat = new Material(Shader.Find("Wrong"));
        var touch = Add<AbacusNew>("Touch", lk.transform, false);
        touch.abacusController = lk;
        // The camera looks at the beads' middle; the plane's local z runs against the beads' y, so a drag's delta is theirs.
        touch.abacusCamera = Add<Camera>("LockCamera", lk.transform, false);
        touch.abacusCamera.transform.localPosition = new Vector3(3.5f, 3f, -5f);
        touch.abacusPlane = Add<Collider>("LockPlane", lk.transform, false).transform;
        touch.abacusPlane.gameObject.layer = LayerMask.NameToLayer("AbacusPlane");
        touch.abacusPlane.localRotation = Quaternion.Euler(90, 0, 0);
        lk.abacusHelper = touch;
        return lk;
    }

    /// <summary>The HUD: timer, bead parts and beads, health, the stick and the buttons (menu, map, bullet, potion).</summary>
    static GamePanel Hud(Transform canvas, GameManager game, PlatformerSettings settings, Timer timer, ChangeBullets changeBullets,
        Bullet[] bullets)
    {
        var hud = Hidden(Add<GamePanel>("GamePanel", canvas));
        hud.showCursor = false;
        settings.gamePanel = hud;
        timer.text = Label("Timer", hud.transform);
        hud.timer = timer.text.gameObject;
        hud.partsIndicator = Add<Image>("Parts", hud.transform);
        hud.keyImage = Hidden(Add<Image>("Key", hud.transform));
        var beads = Add<BeadProgress>("Beads", hud.transform);
        beads.gameObject.AddComponent<Animator>();
        beads.progressText = Label("Count", beads.transform);
        hud.hpUpdate = Add<HPUpdate>("Health", hud.transform);
        hud.hpUpdate.hpText = Label("Lives", hud.hpUpdate.transform, "x3");
        game.mobileInput = Node("Stick", hud.transform);
        game.mobileInput.AddComponent<AxisInputUI>();
        Button("Menu", hud.transform, "Menu");
        game.alarmButtons = hud.gameObject.AddComponent<AlarmButtons>();
        Set(game.alarmButtons, "mapButton", Button("Map", hud.transform, "Map"));
        changeBullets.changeBull = Hidden(Button("Bullet", hud.transform, "Bullet"));
        Set(changeBullets, "bullets", bullets);
        Set(changeBullets, "spritesBull", bullets.Select(b => Sprite.Create(new Texture2D(8, 8) { name = b.name }, new Rect(0, 0, 8, 8), Vector2.one / 2)).ToArray());
        Set(changeBullets, "bulletsCountText", Hidden(Label("IceShots", hud.transform, "0")));
        game.scaleGrandPa.potionButton = Hidden(Button("Potion", hud.transform, "Potion"));
        return hud;
    }

    /// <summary>The level canvas's other panels: pause menu, chest, trap, map, card, debug, fade, messages, settings.</summary>
    static void LevelPanels(Transform canvas, GamePanel hud)
    {
        var menu = Hidden(Add<MenuPanel>("MenuPanel", canvas));
        menu.tabs = new[] { Node("Main", menu.transform) };
        foreach (string name in new[] { "Resume", "Settings", "Gallery", "Restart", "Info", "Exit" })
            Button(name, menu.tabs[0].transform, name);

        var chest = Hidden(Add<ChestPanel>("ChestPanel", canvas));
        chest.hideOthers = false;
        Label("Hint", chest.transform, "Set the lock's beads to the sum");
        var treasures = Hidden(Add<TreasuresPanel>("TreasuresPanel", canvas));
        treasures.hideOthers = false;
        treasures.autoHide = true;
        treasures.autoHideTimer = 3f;
        Label("Text", treasures.transform, "Treasure! A tool of the card is found");

        var trap = Hidden(Add<TrapPanel>("TrapPanel", canvas));
        trap.hideOthers = false;
        trap.seqText = Label("Sum", trap.transform);
        trap.imageBg = Add<Image>("Background", trap.transform);
        trap.numpadInput = Add<UI.UINumpadInput>("Numpad", trap.transform);
        trap.numpadInput.seqText = trap.seqText;
        trap.inputField = TmpInput("Answer", trap.numpadInput.transform);

        MapView(canvas, hud);

        var cards = Hidden(Add<CardsPanel>("CardsPanel", canvas));
        cards.hideOthers = false;
        cards.cardView = Add<CardView>("Card", cards.transform);
        var view = cards.cardView;
        view.cardImage = Add<Image>("Picture", view.transform);
        view.nameText = Label("Name", view.transform);
        view.cardProgressText = Label("Progress", view.transform);
        view.cardLock = Label("CardLock", view.transform, "card not earned yet").gameObject;
        view.toolsLock = Label("ToolsLock", view.transform, "tools locked").gameObject;
        view.iconsContent = Node("Tools", view.transform);
        view.icons = Enumerable.Range(1, 4).Select(i => Add<Image>("Tool" + i, view.iconsContent.transform)).ToArray();
        view.emptySprite = Sprite.Create(new Texture2D(8, 8) { name = "empty" }, new Rect(0, 0, 8, 8), Vector2.one / 2);
        view.achievementsImage = Add<Image>("Achievements", view.transform);
        view.info = Node("Info", view.transform);
        cards.achievements = Node("Totals", cards.transform).GetComponent<RectTransform>();
        Label("BeadsTitle", cards.achievements, "Beads collected:");
        Set(view, "textBeads", Label("Beads", cards.achievements));
        Label("EnemiesTitle", cards.achievements, "Enemies defeated:");
        Set(view, "textEnemies", Label("Enemies", cards.achievements));
        Button("Close", cards.transform, "Close");

        DebugTools(canvas);

        var black = Hidden(Add<BlackScreen>("BlackScreen", canvas));
        black.hideOthers = false;
        black.canvasGroup = black.gameObject.AddComponent<CanvasGroup>();
        Label("Text", black.transform, "...");
        var message = Hidden(Add<ScreenMessagePanel>("ScreenMessagePanel", canvas));
        message.hideOthers = false;
        message.showCursor = false;
        message.autoHide = true;
        message.autoHideTimer = 5f;
        message.messageText = Label("Text", message.transform);
        WorldSettings(canvas);
    }

    /// <summary>The map: a scrollable, zoomable picture with the markers of the player and the chests.</summary>
    static void MapView(Transform canvas, GamePanel hud)
    {
        var map = Hidden(Add<MapPanel>("MapPanel", canvas));
        map.hideOthers = false;
        map.mapButton = hud.transform.Find("Map").GetComponent<Button>();
        Label("Title", map.transform, "Map");
        var view = Add<ScrollRect>("View", map.transform);
        var zoom = Add<MapZoom>("MapImage", view.transform);
        zoom.scrollRect = view;
        view.content = zoom.GetComponent<RectTransform>();
        view.content.sizeDelta = new Vector2(1000, 1000);
        map.mapImage = zoom.gameObject.AddComponent<Image>();
        map.markers = Node("MapMarkers", zoom.transform).transform;
        Set(zoom, "markers", map.markers);
        Set(map, "mapZoom", zoom);
        map.markerPrefab = Prefab(() =>
        {
            var marker = Add<MapMarker>("MapMarker", null);
            marker.rect = marker.GetComponent<RectTransform>();
            marker.bg = Add<Image>("Background", marker.transform);
            marker.icon = Add<Image>("Icon", marker.transform);
            return marker;
        });
        Object.Instantiate(map.markerPrefab, map.markers);
        Sprite Mark(string name) => Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0));
        map.grandpaMarker = Mark("grandpa");
        map.grandpaBGMarker = Mark("grandpa-bg");
        map.chestMarker = Mark("chest");
        map.chestBGMarker = Mark("chest-bg");
    }

    /// <summary>The debug panel: everyone sees the first three controls, super users the rest.</summary>
    static void DebugTools(Transform canvas)
    {
        var debug = Hidden(Add<DebugPanel>("DebugPanel", canvas));
        debug.hideOthers = false;
        debug.content = debug.transform;
        debug.qualityDropdown = Add<Dropdown>("Quality", debug.transform);
        debug.qualityDropdown.AddOptions(Qualities.ToList());
        debug.qualityDropdown.onValueChanged.AddPersistentListener(debug, nameof(UI.DebugPanel.ChangeQualityLevel));
        debug.viewDistanceSlider = Add<Slider>("ViewDistance", debug.transform);
        debug.viewDistanceSlider.minValue = 50;
        debug.viewDistanceSlider.maxValue = 5000;
        debug.viewDistanceSlider.onValueChanged.AddPersistentListener(debug, nameof(UI.DebugPanel.ChangeViewDistance));
        debug.vSyncToggle = Toggle("VSync", debug.transform);
        debug.vSyncToggle.onValueChanged.AddPersistentListener(debug, nameof(UI.DebugPanel.ChangeVSync));
        debug.startHideIndex = 3;
        debug.savesButtons = Node("Saves", debug.transform);
        foreach (string name in new[] { "Save", "Load", "Reset" })
            Button(name, debug.savesButtons.transform, name);
        var position = Node("Position", debug.transform).transform;
        debug.xInputField = Input("X", position);
        debug.yInputField = Input("Y", position);
        debug.zInputField = Input("Z", position);
        Button("ToPosition", position, "Go");
        foreach (string name in new[] { "ToStart", "ToChest", "AddBeads", "CompleteLevel" })
            Button(name, debug.transform, name);
        debug.crackChestButtonText = Label("Text", Button("CrackChest", debug.transform).transform);
        debug.crackTrapButtonText = Label("Text", Button("CrackTrap", debug.transform).transform);
    }
}
