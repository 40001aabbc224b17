/*
 * Tests of the world game's rules. Each test sets up its scene objects inside Engine.Build and
 * uses the value that call returns. Engine.Step is called before the objects are used, and
 * Engine.Send delivers trigger messages to components. World and Settings build the shared pieces:
 * a level whose single card has a chosen number of tool slots, and bead settings wired to their
 * HUD. Several tests finish by checking that Engine.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Game;
using Platformer;
using Sounds;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules of the world game: bead parts, chests, the chest's lock and the cards' tools.</summary>
public class WorldTests : GameTest
{
    /// <summary>One world, being played, whose card has the given number of tools.</summary>
    static void World(int tools)
    {
        // The level holds one card whose tools array has the requested length, so its entries are
        // null. The tool test counts opened tools against this length.
        var level = ScriptableObject.CreateInstance<GameLevel>();
        level.cardsData = ScriptableObject.CreateInstance<CardData>();
        level.cardsData.cards = new[] { new Card { tools = new string[tools] } };
        var data = ScriptableObject.CreateInstance<LevelsData>();
        data.levels = new[] { level };
        // The app manager is pointed at this level in the same build that returns the Cards object
        // with its CardsManager.
        Engine.Build(() =>
        {
            var app = new GameObject("App").AddComponent<AppManager>();
            app.LevelsData = data;
            app.currentLevelData = level;
            return new GameObject("Cards", typeof(CardsManager));
        });
    }

    /// <summary>
    /// Creates a panel of type T, named after that type and parented under the given canvas, and
    /// returns it so the caller can keep a reference.
    /// </summary>
    static T Panel<T>(Transform canvas) where T : UIPanel
    {
        var panel = new GameObject(typeof(T).Name).AddComponent<T>();
        panel.transform.SetParent(canvas);
        return panel;
    }

    /// <summary>The bead settings with the HUD they show on (parts indicator, bead counter).</summary>
    static PlatformerSettings Settings(int needParts, int needBeads)
    {
        // The tests use needParts 4, so four collected parts become one bead. needBeads is the
        // total shown on the HUD and, in the chest test, also the price of opening a chest.
        var settings = new GameObject("Settings").AddComponent<PlatformerSettings>();
        settings.needParts = needParts;
        settings.needBeads = needBeads;
        settings.gamePanel = new GameObject("Game").AddComponent<GamePanel>();
        settings.gamePanel.partsIndicator = new GameObject("Parts").AddComponent<Image>();
        // The bead counter is left unparented and is reached later through BeadProgress.I rather
        // than through the settings.
        var progress = new GameObject("Beads", typeof(Animator)).AddComponent<BeadProgress>();
        progress.progressText = new GameObject("Count").AddComponent<Text>();
        return settings;
    }

    /// <summary>
    /// Four parts with needParts 4 make exactly one bead and reset the part count to 0. The counter
    /// then reads AllBeads over needBeads, which is "1 / 30".
    /// </summary>
    [Fact]
    public void CollectedPartsMakeBeads()
    {
        var settings = Engine.Build(() =>
        {
            var s = Settings(4, 30);
            var audio = new GameObject("Audio").AddComponent<AudioManager>();
            // Music and BeadCollect are added as child AudioSources under the audio manager.
            foreach (var channel in new[] { "Music", "BeadCollect" })
                new GameObject(channel, typeof(AudioSource)).transform.SetParent(audio.transform);
            return s;
        });
        var items = Enumerable.Range(0, 4).Select(i => new GameObject("Part" + i).AddComponent<CollectItem>()).ToList();
        var player = new GameObject("Player", typeof(Collider)) { tag = "Player" }.GetComponent<Collider>();
        Engine.Step();

        // A collider that is not tagged Player must leave the part active, so only the player
        // collects.
        Engine.Send(items[0], "OnTriggerEnter", new GameObject("Enemy", typeof(Collider)).GetComponent<Collider>());
        Assert.True(items[0].gameObject.activeSelf);
        foreach (var item in items)
            Engine.Send(item, "OnTriggerEnter", player);

        Assert.Equal(1, settings.AllBeads);
        Assert.Equal(0, settings.currentParts);
        Assert.All(items, item => Assert.False(item.gameObject.activeSelf));
        Assert.Equal("1 / 30", BeadProgress.I.progressText.text);
        // Adding one part and then taking one back is a net change of zero, so the bead and part
        // counts must stay at 1 and 0.
        settings.AddBeadPart();
        settings.AddBeadPart(-1);
        Assert.Equal(1, settings.AllBeads);
        Assert.Equal(0, settings.currentParts);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Answering 12 with no beads keeps the panel open. With 2 beads, the wrong answer 11 keeps it
    /// open and grants no card. The right answer closes the panel, opens one tool of card 0, counts
    /// one chest, spends both beads and hides only that chest.
    /// </summary>
    [Fact]
    public void ChestOpensOnTheRightAnswerOnlyWithEnoughBeadsAndCostsThem()
    {
        // Two tools, so opening one leaves the card unearned.
        World(tools: 2);
        var chests = new List<Chest>();
        var (settings, levels) = Engine.Build(() =>
        {
            var ui = new GameObject("UI").AddComponent<UIPanelManager>();
            ui.defaultPanels = new UIPanel[0];
            var canvas = new GameObject("Canvas", typeof(Canvas)).transform;
            canvas.SetParent(ui.transform);
            Panel<ChestPanel>(canvas);
            Panel<TreasuresPanel>(canvas);
            var manager = new GameObject("Game", typeof(CinemachineBrain)).AddComponent<GameManager>();
            manager.cinemachineBrain = manager.GetComponent<CinemachineBrain>();
            manager.mobileInput = new GameObject("Stick");
            new GameObject("Camera").AddComponent<CameraManager>().lockLight = new GameObject("Light");
            for (int i = 0; i < 2; i++)
            {
                var chest = new GameObject("Chest" + i).AddComponent<Chest>();
                chest.lockTransform = new GameObject("Lid").transform;
                chests.Add(chest);
            }
            var level = new GameObject("Level").AddComponent<LevelManager>();
            level.chests = chests;
            // needBeads 2 is the bead cost of opening a chest.
            return (Settings(4, 2), level);
        });
        Engine.Step();
        // The lock is created after the step, with no abacus columns, and is attached to the first
        // chest only.
        var lk = new GameObject("Lock").AddComponent<LockController>();
        lk.abacusColumns = new AbacusColumn[0];
        chests[0].currentLock = lk;
        var panel = UIPanelManager.I.Show<ChestPanel>();
        panel.Init(chests[0]);
        lk.correctAnswer = 12;

        lk.SetNumber(12);
        lk.CheckAnswer();
        Assert.True(panel.gameObject.activeSelf);
        // Exactly the two beads needed for the price.
        settings.AllBeads = 2;
        lk.SetNumber(11);
        lk.CheckAnswer();
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(CardsManager.I.playerCards.ContainsKey(0));

        lk.SetNumber(12);
        lk.CheckAnswer();
        Assert.False(panel.gameObject.activeSelf);
        // playerCards[0] holds one opened flag per tool, and exactly one flag must be true.
        Assert.Equal(1, CardsManager.I.playerCards[0].Count(open => open));
        Assert.Equal(1, levels.numChest);
        Assert.Equal(0, settings.AllBeads);
        Assert.False(chests[0].gameObject.activeSelf);
        Assert.True(chests[1].gameObject.activeSelf);
        Assert.True(UIPanelManager.I.CheckPanel<TreasuresPanel>());
    }

    /// <summary>
    /// The abacus beads stay disabled until UpdateString shows the sum. A shown number of 52
    /// against the answer 47 reports false. After the columns are set to 4 and 7 and the change is
    /// announced, the check reports true.
    /// </summary>
    [Fact]
    public void LockTurnsOnceItsSumIsShownAndChecksTheNumberItShows()
    {
        var lk = Engine.Build(() =>
        {
            var controller = new GameObject("Lock").AddComponent<LockController>();
            controller.displayText = new GameObject("Sum").AddComponent<Text>();
            controller.abacusColumns = Enumerable.Range(0, 2).Select(c =>
            {
                var column = new GameObject("Column" + c).AddComponent<AbacusColumn>();
                column.transform.SetParent(controller.transform);
                column.top2bottomItems = Enumerable.Range(0, 7).Select(k =>
                {
                    var knuckle = new GameObject("Bead" + k).AddComponent<AbacusKnuckle>();
                    knuckle.transform.SetParent(column.transform);
                    // Each column stacks seven beads downward, one unit apart.
                    knuckle.transform.localPosition = Vector3.down * k;
                    return knuckle;
                }).ToArray();
                return column;
            }).ToArray();
            return controller;
        });
        var answers = new List<bool>();
        // Every check result is recorded in order, so the expected list is false followed by true.
        lk.onCheckAnswer = answers.Add;
        Engine.Step();
        var beads = lk.abacusColumns.SelectMany(column => column.top2bottomItems).ToList();
        Assert.DoesNotContain(beads, bead => bead.enabled);

        lk.UpdateString("40+7");
        lk.correctAnswer = 47;
        Assert.Equal("40+7", lk.displayText.text);
        Assert.All(beads, bead => Assert.True(bead.enabled));
        lk.AnimateNumber(52);
        lk.CheckAnswer();
        lk.abacusColumns[0].AnimateDigit(4);
        lk.abacusColumns[1].AnimateDigit(7);
        // The second check depends on this notification after the two columns change their digits.
        lk.NotifyDidgitChange();
        lk.CheckAnswer();
        Assert.Equal(new[] { false, true }, answers);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Each call opens one more of the four closed tools, and the card counts as earned only once
    /// all four are open. A fifth call leaves every tool open. Card 1 does not exist, so
    /// CheckCard(1) is false.
    /// </summary>
    [Fact]
    public void RandomToolsOpenClosedToolsUntilTheCardIsEarned()
    {
        World(tools: 4);
        var cards = CardsManager.I;
        var card = cards.GetCard(0);

        for (int opened = 1; opened <= 4; opened++)
        {
            Assert.False(cards.CheckCard(card));
            cards.OpenRandomTool();
            // The number of tools that CheckTools reports as open must equal the number of calls
            // made so far.
            Assert.Equal(opened, Enumerable.Range(0, 4).Count(tool => cards.CheckTools(card, tool)));
        }
        Assert.True(cards.CheckCard(card));
        cards.OpenRandomTool();
        Assert.All(cards.playerCards[0], Assert.True);
        Assert.False(cards.CheckCard(1));
    }
}
