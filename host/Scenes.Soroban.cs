using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Soroban" (build index 1): the school app's 3-D game selection — the camera and its places, the mode items and
/// their markers, the display (board, abacus, settings with the themes, starter), the teacher and the scene's own
/// panel canvas — then each area's objects (the Soroban* hooks). Also the selection's side of the school app's
/// panels: the game-type and profile panels, the addition panel's settings controls.
/// </summary>
public static partial class Scenes
{
    /// <summary>GameSelection's items in its order (its availability cases go by index: 3 needs topic 53, 4 is free).</summary>
    static readonly GameType[] StandardGames =
        { GameType.PlusMinus, GameType.Plus, GameType.Minus, GameType.Multiply, GameType.GuessNumber, GameType.Olympic, GameType.Map };

    /// <summary>The multiplier buttons' labels, in the order the topics 53-62 unlock them.</summary>
    static readonly int[] MultiplierLabels = { 2, 3, 4, 5, 6, 7, 8, 9, 11, 12 };

    static partial void BuildSoroban()
    {
        Transform canvas = BuildPanelCanvas("UI");
        canvas.GetComponent<UIPanelManager>().defaultPanels = new UIPanel[0];
        UIPrimeController prime = UIPrimeController.I;
        prime.loadingPanel = canvas.GetComponentInChildren<UILoadingPanel>(true);
        prime.offlinePanel = canvas.GetComponentInChildren<UIOfflinePanel>(true);

        Transform root = Node("Soroban", null, false).transform;
        SceneCamera(root);
        Teacher(root);
        // The settings start before the display controller hides their panels, as their buttons are read then.
        Transform screens = Canvas("Display", root).transform;
        GameSettings settings = Settings(screens);
        var display = screens.gameObject.AddComponent<DisplayController>();
        display.gameSettings = settings;
        display.board = Add<BoardController>("Board", screens);
        display.board.numberText = Tmp("Number", display.board.transform);
        display.board.inputField = TmpInput("Answer", display.board.transform);
        display.abacus = Abacus(screens, settings);
        Set(display, "manualStarter", Add<ManualStarter>("Starter", screens));

        var indicator = Add<GameTypeIndicator>("Indicator", root, false);
        indicator.transform.position = new Vector3(0, -0.2f, 0.8f);
        indicator.indicators = new GameObject[StandardGames.Length];
        var selection = Add<GameSelection>("GameSelection", root, false);
        selection.homeworkController = Add<HomeworkController>("Homework", root, false);
        selection.standardGames = new GameSelectionItem[StandardGames.Length];
        for (int i = 0; i < StandardGames.Length; i++)
        {
            GameType type = StandardGames[i];
            var marker = Add<Collider>(type + "Marker", indicator.transform, false);
            marker.gameObject.AddComponent<GameTypeIndicatorItem>();
            indicator.indicators[(int)type] = marker.gameObject;
            var item = Add<Collider>(type.ToString(), selection.transform, false).gameObject.AddComponent<GameSelectionItem>();
            item.transform.position = new Vector3(0.3f * i - 0.9f, 0, 1);
            Set(item, "type", type);
            selection.standardGames[i] = item;
        }

        SorobanGames(root);
        SorobanGuessOlympic(root);
        SorobanHomework(root);
        SorobanStatsSettings(root);
        SorobanSchoolMapAr(root);
        Set(selection.standardGames[5], "gameManager", root.GetComponentInChildren<OlympicManager>(true));
    }

    /// <summary>The main camera with a place for each SceneCameraPlace, one screen format each.</summary>
    static void SceneCamera(Transform root)
    {
        var camera = Add<Camera>("Main Camera", root, false).gameObject.AddComponent<SceneCamera>();
        Set(camera, "placingSpeed", 4f);
        var places = new CameraPlaces[8];
        for (int i = 0; i < places.Length; i++)
        {
            var pair = new RatioPlacePair();
            Transform place = Node(((SceneCameraPlace)i).ToString(), root, false).transform;
            place.position = new Vector3(0, 1.5f, -0.2f * i);
            Set(pair, "place", place);
            Set(places[i] = new CameraPlaces(), "ratio2places", new List<RatioPlacePair> { pair });
        }
        Set(camera, "cameraPlaces", places);
    }

    /// <summary>The teacher: animator, staff with its grips, sticks and sushi roll.</summary>
    static void Teacher(Transform root)
    {
        var teacher = Add<Animator>("Teacher", root, false).gameObject.AddComponent<SorobanAnimator>();
        var staff = Add<StaffController>("Staff", teacher.transform, false);
        staff.topGrip = Node("TopGrip", teacher.transform, false).transform;
        staff.middleGrip = Node("MiddleGrip", teacher.transform, false).transform;
        staff.staffObject = Add<MeshRenderer>("StaffModel", staff.topGrip, false).transform;
        Set(teacher, "staff", staff);
        Set(teacher, "sticks", Node("Sticks", teacher.transform, false));
        Set(teacher, "roll", Node("Roll", teacher.transform, false));
    }

    /// <summary>
    /// The settings screen: capacity, speed with its speedometer, actions, games to play, topic, the multipliers,
    /// show and game time, the guess-number and olympiad parts (dressed by their area), the themes screen (shown
    /// to users with settings access) with UIThemesManager on the settings, and the start button.
    /// </summary>
    static GameSettings Settings(Transform display)
    {
        var settings = Add<GameSettings>("Settings", display);
        Transform t = settings.transform;
        Set(settings, "capacityText", Tmp("Capacity", t));
        Button("Capacity+", t, "+");
        Set(settings, "topicNameText", Tmp("Topic", t));
        Set(settings, "gameCountText", Tmp("GameCount", t));
        Transform speed = Node("Speed", t).transform;
        Set(settings, "speedValueText", Tmp("SpeedValue", speed));
        var speedometer = Add<UISpeedProgressController>("Speedometer", speed);
        speedometer.progressLeaves = new Image[SorobanUtility.speedArray.Length];
        for (int i = 0; i < speedometer.progressLeaves.Length; i++)
            speedometer.progressLeaves[i] = Add<Image>("Leaf" + i, speedometer.transform);
        speedometer.staticLeaves = new Image[0];
        Set(settings, "uiSpeedCtrl", speedometer);
        Button("Slower", speed, "-");
        Button("Faster", speed, "+");
        Transform actions = Node("Actions", t).transform;
        Set(settings, "actionsValueText", Tmp("ActionsValue", actions));
        Button("Fewer", actions, "-");
        Button("More", actions, "+");

        var multipliers = Node("Multipliers", t).GetComponent<RectTransform>();
        var buttons = new Button[MultiplierLabels.Length];
        for (int i = 0; i < buttons.Length; i++)
            buttons[i] = Button("Multiplier" + i, multipliers, MultiplierLabels[i].ToString());
        Set(settings, "multnumbersPanel", multipliers);
        Set(settings, "multiplierButtons", buttons);
        Set(settings, "multGameCountText", Tmp("GameCount", multipliers));
        var showTime = Node("ShowTime", t).GetComponent<RectTransform>();
        Set(settings, "showTimeText", Tmp("ShowTime", showTime));
        Set(settings, "gameTimeText", Tmp("GameTime", showTime));
        Set(settings, "showTimePanel", showTime);
        Set(settings, "guessNumbersPanel", Node("GuessNumbers", t).GetComponent<RectTransform>());
        Set(settings, "olympicPanel", Node("Olympic", t).GetComponent<RectTransform>());

        var calculate = new Sprite[3];
        for (int i = 0; i < calculate.Length; i++)
            calculate[i] = Sprite.Create(new Texture2D(1, 1) { name = "Calculate" + i }, new Rect(0, 0, 1, 1), Vector2.one / 2);
        Set(settings, "calculateTypes", calculate);
        Set(settings, "calculateSprite", new[] { Add<SpriteRenderer>("CalculateMode", t, false) });

        var themes = settings.gameObject.AddComponent<UIThemesManager>();
        Transform themesPanel = Node("Themes", t).transform;
        for (int i = 0; i < SorobanUtility.TOPIC_SIZE[(int)GameType.Plus]; i++)
            Button("Theme" + i, themesPanel, SorobanUtility.ThemeToString(i)).gameObject.AddComponent<UIThemeBtn>().id = i;
        Set(themes, "randomBtn", Button("Random", themesPanel, "?"));
        Set(themes, "oneStringBtn", Button("OneString", themesPanel, "1"));
        Set(themes, "showGlyphsBtn", Button("Glyphs", themesPanel, "~"));
        Set(themes, "optypeToggles", OptionToggles(themes, themesPanel, "rounding", "symmetry"));
        Set(themes, "opnumToggles", OptionToggles(themes, themesPanel, "fifty", "hundred"));
        Set(settings, "themeSettingsTrigger", themesPanel.gameObject);
        Button("StartButton", t, "Start");
        return settings;
    }

    /// <summary>A group of option toggles, each named by the value it sends; a change tells the themes manager.</summary>
    static Toggle[] OptionToggles(UIThemesManager themes, Transform parent, params string[] names)
    {
        var group = Add<ToggleGroup>(names[0] + "Group", parent);
        group.allowSwitchOff = true;
        var toggles = new Toggle[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            toggles[i] = Toggle(names[i], group.transform, false, group);
            toggles[i].onValueChanged.AddPersistentListener(themes, nameof(UIThemesManager.OnAdditionalOptionChanged));
        }
        return toggles;
    }

    /// <summary>
    /// The abacus: seven rods of seven beads (the top bead, two hidden slots, four bottom beads; the local y axis
    /// points from the top bead to the bottom ones), its number, mode image and factor texts.
    /// </summary>
    static AbacusController Abacus(Transform display, GameSettings settings)
    {
        var abacus = Add<AbacusController>("Abacus", display, false);
        abacus.settings = settings;
        abacus.abacusColumns = new AbacusColumn[7];
        for (int c = 0; c < abacus.abacusColumns.Length; c++)
        {
            var column = abacus.abacusColumns[c] = Add<AbacusColumn>("Column" + c, abacus.transform, false);
            column.transform.localPosition = new Vector3(0.1f * c, 0, 0);
            column.animSpeed = 10f;
            column.top2bottomItems = new AbacusKnuckle[7];
            for (int k = 0; k < 7; k++)
            {
                var bead = Add<Collider>("Bead" + k, column.transform, false);
                bead.gameObject.layer = LayerMask.NameToLayer("Abacus");
                bead.gameObject.AddComponent<MeshRenderer>();
                bead.transform.localPosition = new Vector3(0, k < 2 ? 0.2f * k : 0.2f * k + 0.1f, 0);
                column.top2bottomItems[k] = bead.gameObject.AddComponent<AbacusKnuckle>();
            }
        }
        abacus.factorText = new[] { Add<TextMesh>("Factor", abacus.transform, false) };
        abacus.displayText = Label("Number", abacus.transform);
        abacus.gameModeImage = Add<Image>("Mode", Node("ModePanel", abacus.transform).transform);
        abacus.abacusSprite = Sprite.Create(new Texture2D(1, 1) { name = "Abacus" }, new Rect(0, 0, 1, 1), Vector2.one / 2);
        abacus.brainSprite = Sprite.Create(new Texture2D(1, 1) { name = "Brain" }, new Rect(0, 0, 1, 1), Vector2.one / 2);
        abacus.defaultMat = new Material(Shader.Find("Default"));
        abacus.coloredMat = new Material(Shader.Find("Colored"));
        abacus.errorMat = new Material(Shader.Find("Error"));
        Set(abacus, "rText", Hidden(Label("RText", abacus.transform, "R")).gameObject);
        return abacus;
    }

    /// <summary>The selection's side of the school app's panels.</summary>
    static partial void DressSelectionPanels(UIPrimeController prime)
    {
        Button("Quit", prime.gameTypePanel.transform, "Quit");
        Set(prime.profilePanel, "userName", Tmp("UserName", prime.profilePanel.transform));
        Set(prime.profilePanel, "userImage", Add<RawImage>("Avatar", prime.profilePanel.transform));

        UISorobanPanel soroban = prime.sorobanPanel;
        soroban.sorobanGamePanel = prime.sorobanGamePanel;
        Set(soroban, "repeatText", Tmp("Repeat", soroban.transform));
        Set(soroban, "repeatButton", Button("RepeatButton", soroban.transform, "R"));
        Set(soroban, "homeworkBtn", Button("Homework", soroban.transform, "Homework"));
        Set(soroban, "statBtn", Button("Statistics", soroban.transform, "Statistics"));
        Button("Quit", soroban.transform, "Quit");

        // The games-to-play count that the settings show on the multiplication panel too.
        var count = Node("InGameCount", prime.sorobanMultiplyPanel.transform);
        Set(prime.sorobanMultiplyPanel, "inGameCountBckg", count);
        Set(prime.sorobanMultiplyPanel, "inGameCountText", Tmp("Count", count.transform));
    }
}
