/*
 * Runs one round of a game where a sequence of numbers is shown and the player enters their sum.
 * Preset unpacks a positional argument array, and Init resets the board, works out the expected
 * sum and starts ReadySteadyGo. ReadySteadyGo beeps a countdown, shows the numbers all on one line
 * or one at a time, and then opens numeric input. Submitting finishes the Start callback and hands
 * the answer to the IGame. Notify ticks off pending ActiveCallbacks and continues the game only
 * once none remain. The replay overrides either rerun the same sequence or show the right answer
 * and record the result with HomeworkController.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISorobanGamePanel : Replay, IReusable, ICallback, ISubmitAcceptor
{
    [SerializeField]
    private TextMeshProUGUI dateText;
    [SerializeField]
    private Sprite[] calculateTypes;
    public Sprite[] CalculateTypes
    {
        get
        {
            return calculateTypes;
        }
    }
    [SerializeField]
    private RectTransform anotherTryPanel;
    [SerializeField]
    private TextMeshProUGUI repeatText;

    [SerializeField]
    private GameObject inGameCountBckg;
    [SerializeField]
    private TextMeshProUGUI inGameCountText;

    [NonSerialized]
    public IGame game;

    private INumpadInput numpadInput;

    /// <summary>
    /// The numbers of the current round, in display order; their sum is nextCorrectAnswer.
    /// </summary>
    private int[] sequence;
    private bool repeat = true;
    private float delay;
    private bool oneString;
    private int nextCorrectAnswer = -1;
    /// <summary>
    /// Called at most once by Finish and then cleared.
    /// </summary>
    private Action<Vector2> returnAction;

    /// <summary>
    /// The array from the last Preset; Reuse replays it, and OnAcceptReplay takes the game type
    /// from index 3.
    /// </summary>
    private object[] reusableArgs;

    /// <summary>
    /// Used by InvokeRepeating and CancelInvoke and passed to game.Init, so it must match the
    /// BlinkR method's name.
    /// </summary>
    private const string BlinkRMethodName = "BlinkR";

    private Color defaultColor;

    private int gameCount;
    private string date;

    /// <summary>
    /// True for a fresh round and false after DeactivateReplay; IsReplay reports it.
    /// </summary>
    private bool anotherTry = true;
    public override bool IsReplay
    {
        get
        {
            return anotherTry;
        }
    }

    private float startTime;

    private BoardController boardCtrl;
    private GameSettings gameSettings;
    private ActiveCallbacks activeCallbacks;

    public void Preset(params object[] args)
    {
        reusableArgs = args;
        // Positions: 0 game, 1 numpad, 2 sequence, 3 game type, 4 delay, 5 repeat, 6 one-line
        // mode, 7 new round, 8 game count, 9 date, 10 calculate id, 11 return action. Unboxing
        // throws if a value is boxed as another type, and fewer than 12 entries throw
        // IndexOutOfRangeException.
        game = (IGame)args[0];
        numpadInput = (INumpadInput)args[1];
        returnAction = (Action<Vector2>)args[11];
        Init((int[])args[2], (GameType)args[3], (float)args[4], (bool)args[5], (bool)args[6], (bool)args[7], (int)args[8], (string)args[9], (int)args[10]);
    }

    public void Reuse()
    {
        Preset(reusableArgs);
    }

    private bool blockExit = false;
    public void OnManualAnswerUpdate()
    {
        boardCtrl.inputField.text = boardCtrl.inputField.text.Trim();
    }

    public void OnSubmit()
    {
        // Once an answer is in, OnClose no longer interrupts the game; the next Init clears this.
        blockExit = true;
        // The answer ends the task's Start step; the answer's own steps follow.
        activeCallbacks.Finish(CallbackAction.Start);
        if (readySteadyGoCrt != null)
        {
            // The coroutine can still be running here, for example in one-line Olympic mode, where
            // input opens while the numbers are still shown.
            StopCoroutine(readySteadyGoCrt);
        }
        numpadInput.MyObject?.SetActive(false);
        game.ConfirmAnswer(nextCorrectAnswer, startTime);
    }

    public void NextGame()
    {
        UIPrimeController.GoLoadingPanel(true);
        UIPrimeController.I.sorobanPanel.NextGame();
    }

    public void Finish(Vector2 gameStat)
    {
        if (returnAction == null)
        {
            return;
        }
        returnAction(gameStat);
        returnAction = null;
    }

    public override void OnAcceptReplay()
    {
        base.OnAcceptReplay();
        Session.I.RevertTimer();
        // The same sequence reruns with isNew false, so no new audio is built and the repeat label
        // blinks; the timer is reverted first.
        Preset(game, numpadInput, sequence, reusableArgs[3], delay, repeat, oneString, false, gameCount, date, gameSettings.CalculateId, returnAction);
    }

    public override void OnDenyReplay()
    {
        base.OnDenyReplay();
        // Notify will not continue the game until a DataSave report arrives.
        activeCallbacks.Add(CallbackAction.DataSave);
        int userAnswerInt;
        // The answer stays on the board while a retry is offered (the field was cleared); one that does not parse is
        // recorded as -1.
        if (!int.TryParse(boardCtrl.numberText.text, out userAnswerInt))
        {
            userAnswerInt = -1;
        }
        // The player's answer is read before the board is overwritten with the correct sum.
        boardCtrl.SetNumberString(nextCorrectAnswer.ToString());
        HomeworkController.I.RegisterResult(game.GameType, this, nextCorrectAnswer, userAnswerInt, 0, 0);
    }

    public void OnClose()
    {
        if (blockExit)
        {
            return;
        }
        
        game.OnInterrupt();

        // With no manually started game, the selection for this game type is opened again.
        if (DisplayController.I?.ManualStarter?.game == null)
        {
            GameSelectionItem.SelectGame(game.GameType);
        }
    }

    public void Notify(bool isOk, CallbackAction callbackAction)
    {
        // Failed reports are only logged and leave the pending set untouched.
        if (!isOk)
        {
            Utils.LogHelper.ReportWarning(string.Format("Recieved {0} on {1} callback action!", isOk, callbackAction));
            return;
        }

        // Each successful report removes its action. Only the report that empties the set reaches
        // RestConfirmAnswer; a report that Finish rejects is logged and stops here.
        bool actionCorrectlyFinished = activeCallbacks.Finish(callbackAction);

        if (!actionCorrectlyFinished)
        {
            Utils.LogHelper.ReportWarning(string.Format("Tried to finish wrong action [{0}]", callbackAction.ToString()));
        }
        if (!actionCorrectlyFinished ||
            activeCallbacks.IsNotEmpty())
        {
            return;
        }
        
        // RestConfirmAnswer can change gameCount through ref, so the label refreshes afterwards.
        game.RestConfirmAnswer(ref gameCount);
        UpdateInGameCountText();
    }

    protected override void DeactivateReplay()
    {
        anotherTry = false;
        activeCallbacks.Finish(CallbackAction.SubmitWait);
        anotherTryPanel.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Reacts on key release, and only while the board accepts input.
        if (boardCtrl && boardCtrl.inputField.interactable)
        {
            if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return) ||
                UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.KeypadEnter))
            {
                OnManualSubmit();
            }
        }
    }

    private void Init(int[] sequence, GameType gameType, float delay, bool repeat, bool oneString, bool isNew, int gameCount, string dateStr, int calculate)
    {
        // One ActiveCallbacks instance lives for the whole panel; it is reset each round, and the
        // game receives the same object.
        if (activeCallbacks == null)
        {
            activeCallbacks = new ActiveCallbacks();
        }

        Singleton<GameTypeIndicator>.I.ToggleTrigger(false);

        boardCtrl = Singleton<DisplayController>.I.board;
        if (gameSettings == null)
        {
            gameSettings = Singleton<DisplayController>.I.gameSettings;
        }

        // The board's text colour is captured on the first Init only.
        if (defaultColor.Equals(new Color(0, 0, 0, 0)))
        {
            defaultColor = boardCtrl.numberText.color;
        }

        numpadInput.MyObject?.SetActive(false);
        this.sequence = sequence;
        this.delay = delay;
        this.repeat = repeat;
        // One-line mode is kept only for sequences of 20 numbers or fewer; longer ones are shown
        // one at a time.
        this.oneString = oneString && sequence.Length <= 20;
        this.gameCount = gameCount;
        date = dateStr;
        gameSettings.CalculateId = calculate;
        boardCtrl.DeactivateInput();
        UpdateInGameCountText();
        
        // The date shows only when it is non-empty and a homework is set.
        if (string.IsNullOrEmpty(dateStr) || !Session.I.IsHomeworkSet)
        {
            dateText.text = string.Empty;           
        }
        else
        {
            dateText.text = dateStr;
        }

        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameActionCloseView, null);

        boardCtrl.ResetBoard();
        boardCtrl.ResetColor();
        boardCtrl.SetNumberString(boardCtrl.inputField.text);
        blockExit = false;
        nextCorrectAnswer = 0;
        // For example, {5, -3, 7} gives an expected answer of 9.
        for (int i = 0; i < sequence.Length; i++)
        {
            nextCorrectAnswer += sequence[i];
        }

        // The board text and field stay hidden until ReadySteadyGo turns them on.
        boardCtrl.numberText.gameObject.SetActive(false);
        boardCtrl.inputField.gameObject.SetActive(false);
        boardCtrl.inputField.interactable = false;
        anotherTryPanel.gameObject.SetActive(false);


        if (isNew)
        {
            // A new round builds audio for the sequence, resets the retry flag and stops the
            // repeat label blinking; a replay keeps the old audio and blinks the label every
            // second, starting after one second.
            AudioController.I.CreateAudioArray(sequence, delay);
            anotherTry = true;
            CancelInvoke(BlinkRMethodName);
            repeatText.gameObject.SetActive(false);
        }
        else
        {
            InvokeRepeating(BlinkRMethodName, 1f, 1f);

        }

        // Only Start is pending when the game is handed the callbacks; OnSubmit finishes it.
        activeCallbacks.Reset();
        activeCallbacks.Add(CallbackAction.Start);
        game.Init(this, gameSettings, sequence, gameType, delay, repeat, this.oneString, dateStr, activeCallbacks, boardCtrl, repeatText, BlinkRMethodName, anotherTryPanel);
        // Kept so OnSubmit can stop it early.
        readySteadyGoCrt = StartCoroutine(ReadySteadyGo());
    }

    private void OnManualSubmit()
    {
        // Enter submits only while the numpad is visible.
        if (numpadInput.MyObject.activeSelf)
        {
            numpadInput.OnSubmit();
        }
    }

    private void BlinkR()
    {
        repeatText.gameObject.SetActive(!repeatText.gameObject.activeSelf);
    }
    
    private Coroutine readySteadyGoCrt;
    /// <summary>
    /// Timeline: 0.5 s, short beep, 1 s, short beep, 1 s, long beep, then 2 s with glyphs or 0.5 s
    /// without, before the Session timer starts.
    /// </summary>
    private IEnumerator ReadySteadyGo ()
    {
        boardCtrl.numberText.gameObject.SetActive (true);
        boardCtrl.inputField.gameObject.SetActive (true);

        char[] glyphs = null;
        if (gameSettings.ShowGlyphs)
        {
            gameSettings.GenerateGlyphs(out glyphs);
            // glyphs[0] stands in for '+' and glyphs[1] for '-'; this legend stays up through the
            // countdown.
            boardCtrl.SetNumberString("+ = " + glyphs[0].ToString() + "\n- = " + glyphs[1].ToString());
        }

        yield return new WaitForSeconds (0.5f);
        AudioController.I.PlayShortBeep ();
        
        yield return new WaitForSeconds (1f);
        AudioController.I.PlayShortBeep ();
        
        yield return new WaitForSeconds (1f);
        AudioController.I.PlayLongBeep ();

        if (gameSettings.ShowGlyphs)
        {
            yield return new WaitForSeconds(2f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        
        Session.I.StartTimer();

        // The Olympic game is timed with realtimeSinceStartup, which ignores Time.timeScale; other
        // games use Time.time.
        startTime = game?.GetType() == typeof(SorobanOlympicGame) ? Time.realtimeSinceStartup : Time.time;

        bool inputActivated = false;
        if (oneString)
        {
            // The Olympic game opens input at once in one-line mode, so the player can answer
            // while the line is shown.
            inputActivated = game.GetType() == typeof(SorobanOlympicGame);
            if (inputActivated)
            {
                ActivateInput();
            }

            string strToSShow = string.Empty;

            for (int i = 0; i < sequence.Length; i++)
            {
                // Positive numbers and zero get an explicit '+', and negative ones already carry
                // '-', so {5, -3} becomes "+5 -3".
                string plusSign = sequence[i] >= 0 ? "+" : string.Empty;
                string strToDisplay = plusSign + sequence[i].ToString();

                if (gameSettings.ShowGlyphs)
                {
                    strToDisplay = strToDisplay.Replace('+', glyphs[0]);
                    strToDisplay = strToDisplay.Replace('-', glyphs[1]);
                }

                strToSShow += strToDisplay + " ";
            }

            strToSShow = strToSShow.Trim();
            boardCtrl.SetNumberString(strToSShow);
            boardCtrl.ResetColor();
            AudioController.I.PlayShortBeep();

            // The whole line stays up for the length of the sequence times delay, e.g. 4 numbers
            // at 0.8 s gives 3.2 s.
            float oneSequenceDuration = sequence.Length * delay;
            yield return new WaitForSeconds(oneSequenceDuration);
        }
        else
        {
            // Each number shows for delay minus 0.05 s and then fades for 0.05 s, so every slot
            // lasts exactly delay while audio item i plays.
            float customDelay = delay - 0.05f;
            for (int i = 0; i < sequence.Length; i++)
            {
                boardCtrl.ResetColor();
                string plusSign = sequence[i] >= 0 ? "+" : string.Empty;
                string strToDisplay = plusSign + sequence[i].ToString();
                if (gameSettings.ShowGlyphs)
                {
                    strToDisplay = strToDisplay.Replace('+', glyphs[0]);
                    strToDisplay = strToDisplay.Replace('-', glyphs[1]);
                }

                boardCtrl.SetNumberString(strToDisplay);
                AudioController.I.PlaySequenceItem(i);
                yield return new WaitForSeconds(customDelay);
                boardCtrl.FadeColor();
                yield return new WaitForSeconds(0.05f);
            }
        }

        boardCtrl.SetNumberString("=");
        if (!inputActivated)
        {
            ActivateInput();
        }

        // If OnSubmit stopped the coroutine earlier, this pause is never reached.
        Session.I.PauseTimer();
    }
    
    private void UpdateInGameCountText()
    {
        // The round-count badge shows only for SorobanOlympicGame.
        bool activateCountObj = typeof(SorobanOlympicGame) == game?.GetType();
        inGameCountBckg.SetActive(activateCountObj);
        inGameCountText.text = activateCountObj ? gameCount.ToString() : string.Empty;
    }

    private void ActivateInput()
    {
        boardCtrl.ResetColor();
        boardCtrl.ActivateInput();
        numpadInput.Init(boardCtrl.inputField, this);
        // The numpad receives the expected sum together with the board's field and this panel as
        // the submit acceptor.
        numpadInput.SetCorrectAnswer(nextCorrectAnswer);
    }
}
