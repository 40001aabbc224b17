/*
 * Olympic game mode built directly on IGame rather than PlusMinusGame. Each answer is checked
 * against the expected value passed in and scored into a tally of correct answers and total
 * reaction time. The result is written to the session and followed by a reaction animation.
 * RestConfirmAnswer counts down the remaining games and hands the tally to the host when the count
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class SorobanOlympicGame : IGame {
    protected int inputAnswerInt = -1;
    /// <summary>
    /// x counts correct answers and y sums reaction times in seconds; the pair is passed to Finish.
    /// </summary>
    protected Vector2 gameStat = Vector2.zero;

    protected object host;
    protected GameSettings gameSettings;
    protected int[] sequence;
    protected GameType gameType;
    protected BoardController boardCtrl;
    protected ActiveCallbacks activeCallbacks;

    public GameType GameType { get { return gameType; } }
    /// <summary>
    /// Reads args at indices 0 to 3, 8 and 9, and the host object must also implement ICallback and
    /// IReusable for later casts.
    /// </summary>
    public void Init (params object[] args) {
        host = args [0];
        gameSettings = (GameSettings)args [1];
        sequence = (int[])args [2];
        gameType = (GameType)args [3];
        activeCallbacks = (ActiveCallbacks)args [8];
        boardCtrl = (BoardController)args [9];
    }

    public void OnInterrupt () {
        Singleton<Session>.I.PlayingStopped ();

        Singleton<UIPrimeController>.I.GoTimerPanel (false);
        Singleton<DisplayController>.I.GoSettings ();
        SceneCamera.Instance.SetCameraPlace (SceneCameraPlace.PreGame);
        var starter = Singleton<DisplayController>.I.ManualStarter.Starter;
        ((IReusable)starter).Reuse ();
    }
    public void ConfirmAnswer (params object[] args) {
        SceneCamera.Instance.SetCameraPlace (SceneCameraPlace.PreGame);

        bool isSuccessfullyParsed = int.TryParse (boardCtrl.inputField.text, out inputAnswerInt);
        if (!isSuccessfullyParsed) inputAnswerInt = -1;
        int correctAnwser = (int)args [0];
        bool isCorrect = isSuccessfullyParsed && correctAnwser == inputAnswerInt;
        gameStat.x += isCorrect ? 1 : 0;
        // args[1] must be a boxed float start time on the realtimeSinceStartup clock. A start of
        // 12.0 answered at 14.5 adds 2.5 to gameStat.y.
        float reactionTime = Time.realtimeSinceStartup - (float)args [1];
        gameStat.y += reactionTime;

        boardCtrl.SetNumberString (inputAnswerInt.ToString ());

        if (isCorrect)
            boardCtrl.SetColor (Color.green);
        else
            boardCtrl.SetColor (Color.red);

        boardCtrl.SetNumberString (correctAnwser.ToString ());
        activeCallbacks.Add (CallbackAction.DataSave);
        Singleton<Session>.I.RequestWriteOlympicSingleResult ((ICallback)host, isCorrect);

        activeCallbacks.Add (CallbackAction.Animation);
        if (isCorrect) {
            if (!Singleton<Session>.I.IsWinStreakBonus) {
                Singleton<AudioController>.I.PlayCorrectAnswer ();
                Singleton<SorobanAnimator>.I.Happy((ICallback)host);
            } else {
                float clipLength = Singleton<AudioController>.I.PlayDance (0);
                Singleton<SorobanAnimator>.I.Dance (clipLength, (ICallback)host);
            }
        } else {
            Singleton<AudioController>.I.PlayWrongAnswer ();
            Singleton<SorobanAnimator>.I.Angry((ICallback)host);
        }
    }

    public bool RestConfirmAnswer (ref int gameCount) {
        Singleton<Session>.I.PlayingStopped ();

        gameCount--;

        Singleton<UIPrimeController>.I.sorobanPanel.GamePlayed();
        boardCtrl.numberText.gameObject.SetActive (false);
        boardCtrl.inputField.gameObject.SetActive (false);
        // With gameCount 3 the call leaves 2 and starts the next game; the call that brings it to
        // 0 finishes and returns true.
        if (gameCount > 0) {
            ((IReusable)host).NextGame();

            return false;
        }

        ((IReusable)host).Finish (gameStat);

        return true;
    }
}
