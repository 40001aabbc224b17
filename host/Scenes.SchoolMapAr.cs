using System.Collections.Generic;
using System.Linq;
using AR;
using AR.Utils;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The school board ("SorobanSchool"), the map ("Map") and the AR cards ("AR") scenes; their panels on the school
/// app's canvas (school, map, AR call) and the start canvas's card gallery; the Soroban scene's school sign and the
/// places where the bundles' teacher and environment go; the asset loader's default assets.
/// </summary>
public static partial class Scenes
{
    /// <summary>The teacher's clips and their lengths, as the Ded bundle holds them (Idle is not timed).</summary>
    static readonly (string name, float length)[] TeacherClips =
    {
        ("Idle", 2f), ("Wave", 2.5f), ("Happy0", 2f), ("Happy1", 2.2f), ("Happy2", 2.4f),
        ("Angry0", 2f), ("Angry1", 2.1f), ("Angry2", 2.3f), ("Angry3", 2.5f), ("EatSushi", 4f),
    };

    static partial void DressSchoolMapArPanels(UIPrimeController prime)
    {
        var loader = Object.FindObjectOfType<AssetLoader>();
        loader.DedSoroban = Prefab(() => Node(AssetLoader.DedSorobanObjectName, null, false).transform).gameObject;
        loader.SchoolSign = Prefab(() => Node("SchoolSign", null, false).transform).gameObject;
        loader.StaticEnvironment = Prefab(() => Node("StaticEnvironment", null, false).transform).gameObject;
        loader.Trees = Prefab(() => Node("Trees", null, false).transform).gameObject;
        loader.Lights = Prefab(() => Node("Lights", null, false).transform).gameObject;
        loader.animationClips = TeacherClips.Select(c => new AnimationClip { name = c.name, length = c.length }).ToArray();

        UISchoolPanel school = prime.schoolPanel;
        school.feedbackPanel = prime.feedbackPanel;
        school.genericPanel = Node("Generic", school.transform).GetComponent<RectTransform>();
        school.feedbackButton = Button("Feedback", school.genericPanel, "Feedback").gameObject;
        Button("Quit", school.genericPanel, "Quit");
        school.gamePanel = Node("Game", school.transform).GetComponent<RectTransform>();
        school.keyboardPanel = Node("Keyboard", school.gamePanel).GetComponent<RectTransform>();
        school.submitBtn = Button("Submit", school.keyboardPanel, "Submit");
        // Outside the game view, so that its Start has run before the board first hands it a field.
        school.numpadPanel = Add<UINumpadInput>("Numpad", school.transform);

        prime.mapPanel.feedbackPanel = prime.feedbackPanel;
        Button("Feedback", prime.mapPanel.transform, "Feedback");
        Button("Quit", prime.mapPanel.transform, "Quit");

        Button("AR", prime.arCallPanel, "AR");
    }

    static partial void DressGalleryPanels(Transform canvas)
    {
        var gallery = Hidden(Add<ARCardsPanel>("Gallery", canvas));
        gallery.cardsPanel = Add<CardsPanel>("Cards", gallery.transform);
        gallery.cardsPanel.gameObject.AddComponent<CanvasGroup>();
        gallery.cardsPanel.achievements = Node("Achievements", gallery.cardsPanel.transform).GetComponent<RectTransform>();
        gallery.cardsPanel.cardView = CardView(gallery.cardsPanel.transform);
        Button("Previous", gallery.transform, "<");
        Button("Next", gallery.transform, ">");
        Button("Menu", gallery.transform, "Menu");
        gallery.puzzleManager = Puzzles(gallery.transform, Button("OpenAR", gallery.transform, "AR").gameObject);
    }

    /// <summary>A card's face: picture and name, its puzzle progress or lock, its tools and its world's totals.</summary>
    static CardView CardView(Transform parent)
    {
        var view = Add<CardView>("CardView", parent);
        view.cardImage = Add<Image>("Picture", view.transform);
        view.nameText = Label("Name", view.transform);
        view.cardProgressText = Label("Progress", view.transform);
        view.cardLock = Label("Lock", view.transform, "locked").gameObject;
        view.iconsContent = Node("Tools", view.transform);
        view.icons = Enumerable.Range(0, 3).Select(i => Add<Image>("Tool" + i, view.iconsContent.transform)).ToArray();
        view.toolsLock = Label("ToolsLock", view.transform, "tools locked").gameObject;
        view.achievementsImage = Add<Image>("Achievements", view.transform);
        view.info = Node("Info", view.transform);
        Set(view, "textBeads", Label("Beads", view.info.transform));
        Set(view, "textEnemies", Label("Enemies", view.info.transform));
        return view;
    }

    /// <summary>The card puzzles' manager with its AR camera rig (off until AR is switched on).</summary>
    static PuzzleManager Puzzles(Transform parent, GameObject enableButton)
    {
        var puzzles = Add<PuzzleManager>("Puzzles", parent, false);
        puzzles.enableButton = enableButton;
        var ar = Hidden(Add<ARManager>("ARCamera", puzzles.transform, false));
        ar.arCamera = Add<Camera>("Camera", ar.transform, false).gameObject;
        ar.animations = Node("Animations", ar.transform, false).transform;
        ar.loading = Node("Loading", ar.transform, false);
        ar.lockGameObject = Node("Lock", ar.transform, false);
        ar.vuMark = Node("VuMark", ar.transform, false);
        puzzles.arManager = ar;
        return puzzles;
    }

    static partial void SorobanSchoolMapAr(Transform root)
    {
        Add<Collider>("SchoolSign", root, false).gameObject.AddComponent<SchoolSign>();
        var loader = Add<SceneLoader>("SceneLoader", root, false);
        Set(loader, "dedPlace", Node("DedPlace", loader.transform, false).transform);
        Set(loader, "schoolSignPlace", Node("SchoolSignPlace", loader.transform, false).transform);
    }

    static partial void BuildSorobanSchool()
    {
        GameObject root = Node("SorobanSchool", null, false);
        BuildPanelCanvas("UI").GetComponent<UIPanelManager>().defaultPanels = new UIPanel[0];
        SceneCamera(root.transform);
        Teacher(root.transform);

        var board = Add<Collider>("Board", root.transform, false).gameObject.AddComponent<SchoolBoard>();
        Transform face = Node("Chalkboard", Canvas("BoardCanvas", board.transform).transform).transform;
        board.startText = Tmp("Start", face, "Tap the board to write an example");
        board.startGuestText = Tmp("StartGuest", face, "Sign in to write on the board");
        board.exampleField = TmpInput("Example", face);
        board.exampleField.characterLimit = 13;
        board.exampleField.onValueChanged.AddPersistentListener(board, nameof(SchoolBoard.OnExampleValueChanged));
        board.equalSignText = Tmp("Equals", face, "=");
        board.resultField = TmpInput("Result", face);
        board.resultField.characterLimit = 7;
        board.resultField.onValueChanged.AddPersistentListener(board, nameof(SchoolBoard.OnResultValueChange));
        board.correctColor = Color.green;
        board.incorrectColor = Color.red;
        board.typingColor = Color.black;
    }

    static partial void BuildMap()
    {
        GameObject root = Node("Map", null, false);
        BuildPanelCanvas("UI").GetComponent<UIPanelManager>().defaultPanels = new UIPanel[0];
        Add<Camera>("Camera", root.transform, false);
        Node("SchoolsMap", root.transform, false);
    }

    static partial void BuildAR()
    {
        GameObject root = Node("AR", null, false);
        SceneCamera(root.transform);
        Transform canvas = BuildPanelCanvas("UI");
        canvas.GetComponent<UIPanelManager>().defaultPanels = new UIPanel[0];

        var stats = Add<UICardStatPanel>("Cards", canvas);
        stats.cardsContent = Add<VerticalLayoutGroup>("List", stats.transform).GetComponent<RectTransform>();
        stats.itemCardPrefab = Prefab(CardItem);
        Button enable = Button("Enable", stats.transform, "Enable");
        stats.enableButtonText = enable.GetComponentInChildren<TextMeshProUGUI>();
        Button("Stats", stats.transform, "Cards");
        Button("Close", stats.transform, "Close");
        Button("Exit", stats.transform, "Exit");
        Puzzles(root.transform, enable.gameObject);

        HandsDemo(root.transform);
    }

    /// <summary>An entry of the earned-cards list: title, icon or lock with the puzzle progress, done mark.</summary>
    static UICardItem CardItem()
    {
        var item = Add<UICardItem>("CardItem", null);
        item.title = Tmp("Title", item.transform);
        item.icon = Add<Image>("Icon", item.transform);
        item.closeIcon = Add<Image>("Lock", item.transform);
        Tmp("Locked", item.closeIcon.transform, "locked");
        item.progress = Tmp("Progress", item.transform);
        item.done = Tmp("Done", item.transform, "done").gameObject;
        return item;
    }

    /// <summary>
    /// The hands demo: two hands over a lock abacus, played by TestHandsAnimation for its sum. The host shows
    /// each step and the end in the log, as the editor's console would.
    /// </summary>
    static void HandsDemo(Transform root)
    {
        var animator = Add<AbacusAnimator>("HandsAbacus", root, false);
        animator.timeShowAbacusResult = 1f;
        animator.lockController = HandsLock(animator.transform);
        animator.hands = Add<Hands>("Hands", animator.transform, false);
        animator.hands.abacusAnimator = animator;
        animator.hands.leftHand = Hand(animator.hands, HandType.Left);
        animator.hands.rightHand = Hand(animator.hands, HandType.Right);
        animator.hideObjects = new[] { animator.hands.leftHand.transform.parent.gameObject, animator.hands.rightHand.transform.parent.gameObject };
        animator.stepProcessing = step => Debug.Log("hands: step " + step.ToString("+0;-0"));
        animator.stepsProcessingEnd = () => Debug.Log("hands: done, " + animator.currentNumber);

        var demo = Add<TestHandsAnimation>("HandsDemo", root, false);
        demo.leftNumber = 12;
        demo.rightNumber = 19;
        demo.gameType = GameType.Plus;
    }

    /// <summary>A hand under its own mover (the parent the hand slides), with every bead move its animator plays.</summary>
    static Hand Hand(Hands hands, HandType type)
    {
        var hand = Add<Hand>(type + "Hand", Node(type + "HandMover", hands.transform, false).transform, false);
        hand.gameObject.AddComponent<Animator>();
        hand.hands = hands;
        hand.handType = type;
        string prefix = (type == HandType.Right ? "r_" : "l_") + "hand_";
        IEnumerable<string> moves = new[] { "initial_pose", "final_pose" }
            .Concat(Enumerable.Range(1, 9).SelectMany(n => new[] { "plus_" + n, "minus_" + n }))
            .Concat(Enumerable.Range(1, 4).SelectMany(n => new[] { "plus_5_minus_" + n, "minus_5_plus_" + n }));
        hand.animationClips = moves.Select(m => new AnimationClip { name = prefix + m, length = 0.6f }).ToArray();
        return hand;
    }

    /// <summary>
    /// The lock abacus the hands play on: five rods, the first the highest, each with the top bead, two hidden slot
    /// markers and four earth beads, placed as the rod reads them. The lock comes after its beads, so that they start
    /// (and take their renderers) before its start stops them.
    /// </summary>
    static Platformer.LockController HandsLock(Transform parent)
    {
        Transform node = Node("Lock", parent, false).transform;
        AbacusColumn[] columns = Enumerable.Range(0, 5).Select(c =>
        {
            var column = Add<AbacusColumn>("Column" + c, node, false);
            column.transform.localPosition = new Vector3(c * 0.5f, 0, 0);
            column.animSpeed = 10f;
            float[] ys = { 1.2f, 0.9f, 0.6f, 0.3f, 0f, -0.3f, -0.6f };
            column.top2bottomItems = ys.Select((y, i) =>
            {
                var knuckle = Add<AbacusKnuckle>("Bead" + i, column.transform, false);
                knuckle.gameObject.AddComponent<MeshRenderer>();
                knuckle.transform.localPosition = new Vector3(0, y, 0);
                return knuckle;
            }).ToArray();
            return column;
        }).ToArray();
        var abacus = node.gameObject.AddComponent<Platformer.LockController>();
        abacus.abacusColumns = columns;
        abacus.displayText = Label("Display", abacus.transform);
        abacus.defaultMat = new Material(Shader.Find("Default"));
        abacus.coloredMat = new Material(Shader.Find("Right"));
        abacus.errorMat = new Material(Shader.Find("Wrong"));
        return abacus;
    }
}
