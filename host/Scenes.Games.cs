using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The addition/subtraction and multiplication games: their panels on the school canvas (the game panel over the
/// board, the multiplication panel's first and game screens, the on-screen numpad and the keyboard's submit that
/// the games hand their answer field to) and, in "Soroban", the board's answer field joined to the game panel.
/// </summary>
public static partial class Scenes
{
    static partial void DressGamePanels(UIPrimeController prime)
    {
        UISorobanGamePanel game = prime.sorobanGamePanel;
        Set(game, "dateText", Tmp("Date", game.transform));
        Set(game, "calculateTypes", new[] { Picture("Abacus"), Picture("Brain"), Picture("Mixed") });
        Set(game, "repeatText", Hidden(Tmp("Repeat", game.transform, "R")));
        Set(game, "anotherTryPanel", AnotherTry(game.transform));
        var gamesLeft = Add<Image>("GamesLeft", game.transform);
        Set(game, "inGameCountBckg", gamesLeft.gameObject);
        Set(game, "inGameCountText", Tmp("Count", gamesLeft.transform));
        Button("Close", game.transform, "Close");

        UISorobanMultiplyPanel multiply = prime.sorobanMultiplyPanel;
        var first = Node("First", multiply.transform).GetComponent<RectTransform>();
        Set(multiply, "firstPanel", first);
        Set(multiply, "homeworkBtn", Button("Homework", first, "Homework"));
        Set(multiply, "statBtn", Button("Statistics", first, "Statistics"));
        Button("Quit", first, "Quit");
        var play = Node("Game", multiply.transform).GetComponent<RectTransform>();
        Set(multiply, "multiplyGamePanel", play);
        Set(multiply, "dateText", Tmp("Date", play));
        TMP_InputField product = TmpInput("Product", play);
        product.characterLimit = 6;
        product.onValueChanged.AddPersistentListener(multiply, nameof(UISorobanMultiplyPanel.OnManualAnswerUpdate));
        Set(multiply, "answerInput", product);
        var timerBG = Add<Image>("TimerBG", play);
        Set(multiply, "timerBGImage", timerBG);
        var timer = Add<Image>("Timer", timerBG.transform);
        timer.type = Image.Type.Filled;
        Set(multiply, "timerImage", timer);
        Set(multiply, "activeColor", Color.black);
        Set(multiply, "repeatText", Hidden(Tmp("Repeat", play, "R")));
        Set(multiply, "anotherTryPanel", AnotherTry(play));
        Button("Help", play, "?");
        Button("Close", play, "Close");

        // The numpad's keys hand their label to OnEnterNumber.
        Transform numpad = prime.numpadPanel.transform;
        for (int i = 0; i < 10; i++)
            Button("Key" + i, numpad, i.ToString());
        Button("Backspace", numpad, "<");
        Button("Submit", numpad, "OK");
        Button("Submit", prime.keyboardPanel.transform, "OK");
        prime.gameObject.AddComponent<PadStarter>().pads = new Component[] { prime.numpadPanel, prime.keyboardPanel };
    }

    static partial void SorobanGames(Transform root)
    {
        // The board's answer field: typed digits, trimmed by the game panel; its caret follows the text.
        BoardController board = root.GetComponentInChildren<DisplayController>(true).board;
        board.inputField.characterLimit = 7;
        board.inputField.onValueChanged.AddPersistentListener(UIPrimeController.I.sorobanGamePanel, nameof(UISorobanGamePanel.OnManualAnswerUpdate));
        board.inputField.onValueChanged.AddPersistentListener(board, nameof(BoardController.TextChange));
    }

    /// <summary>The another-try choice a wrong answer may offer: try again, or let the answer count.</summary>
    static RectTransform AnotherTry(Transform panel)
    {
        var choice = Hidden(Node("AnotherTry", panel).GetComponent<RectTransform>());
        Tmp("Question", choice, "Try again?");
        Button("Retry", choice, "Yes");
        Button("Skip", choice, "No");
        return choice;
    }

    static Sprite Picture(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.one / 2);

    /// <summary>
    /// The answer pads find themselves and their buttons in their Start, which must have run before a game first
    /// hands them an answer field; the app hides every panel on its first frame, so they are shown for the frame
    /// after that (their Start runs), then hidden again.
    /// </summary>
    class PadStarter : MonoBehaviour
    {
        public Component[] pads;
        int frame;

        void Update()
        {
            foreach (Component pad in pads)
                pad.gameObject.SetActive(frame == 0);
            if (frame++ > 0)
                Destroy(this);
        }
    }
}
