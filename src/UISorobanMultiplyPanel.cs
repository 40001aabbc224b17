/*
 * Drives one run of the soroban multiplication game. OnStartGame switches to the abacus view and
 * requests a multiplication sequence from Session; its callback SequenceReceived passes through
 * Preset into InitGame, which shows the number on the abacus, opens the answer field and hands the
 * shared state to the IGame. Answers leave through OnSubmit to game.ConfirmAnswer, and the rest of
 * the submit runs only after Notify has cleared every pending action in activeCallbacks. The
 * replay overrides either replay the same response or record the result with HomeworkController.
 * blockExit gates both quitting and the answer timer that Update advances each frame.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISorobanMultiplyPanel : Replay, IGameStarter, IReusable, ICallback, ISubmitAcceptor
{
    [SerializeField]
    private RectTransform multiplyGamePanel;
    [SerializeField]
    private RectTransform firstPanel;
    [SerializeField]
    private Image timerBGImage;
    [SerializeField]
    private Image timerImage;
    [SerializeField]
    private TMP_InputField answerInput;
    [SerializeField]
    private Color activeColor;
    [SerializeField]
    private Button homeworkBtn;
    [SerializeField]
    private Button statBtn;
    [SerializeField]
    private TextMeshProUGUI dateText;
    [SerializeField]
    private GameObject inGameCountBckg;
    [SerializeField]
    private TextMeshProUGUI inGameCountText;
    [SerializeField]
    private RectTransform anotherTryPanel;
    [SerializeField]
    private TextMeshProUGUI repeatText;
    private const string BlinkRMethodName = "BlinkR";
    /// <summary>
    /// Arguments of the last Preset call, kept so Reuse can rebuild the same task; null until
    /// Preset has run.
    /// </summary>
    private object[] reusableArgs;
    /// <summary>
    /// Starts true so OnGameQuit does nothing until InitGame has shown a task; OnSubmit sets it
    /// back to true, which also stops the answer timer (the auto-homework countdown) in Update.
    /// </summary>
    private bool blockExit = true;
    /// <summary>
    /// Reported as IsReplay; OnStartGame sets it true for each new game, and DeactivateReplay sets
    /// it false.
    /// </summary>
    private bool anotherTry = true;
    private IGame game;
    private INumpadInput numpadInput;
    /// <summary>
    /// Games still to play, seeded from GamesToPlay in OnReset; it picks the multiplier in InitGame
    /// and is passed by ref to game.RestConfirmAnswer.
    /// </summary>
    private int gameCount;
    /// <summary>
    /// Answer time limit taken from GameTime in InitGame; answerTimer counts down from it, so their
    /// difference is the elapsed time sent with each answer.
    /// </summary>
    private float answerTimerTotal;
    private float answerTimer;
    /// <summary>
    /// Pending ShowTimeWait coroutine, stopped before each new task and on Finish so an earlier
    /// wait can't hide the knuckles of a later task.
    /// </summary>
    private Coroutine showTimeCrt;

    /// <summary>
    /// Task on screen; OnHelp, the replay overrides and InitGame read its factor and abacus value.
    /// </summary>
    private SequenceMultiplyResponse currentResponse;

    // Nullable since doesn't included by all callers
    private Action<Vector2> returnAction;
    private AbacusController abacusCtrl;
    private GameSettings gameSettings;

    // Active callbacks for wating for asynchronous responses
    // Nullable because not all Multiply game variations utilize this feature
    [CanBeNull]
    private ActiveCallbacks activeCallbacks = null;

    public override bool IsReplay => anotherTry;

    /// <summary>
    /// Returns the panel to its settings state: it stores the default numpad, shows the homework
    /// button only to non-guests with settings available, resets the multiplication settings and
    /// leaves the answer field empty, black, read-only and disabled. Finish also calls it when no
    /// return action was given.
    /// </summary>
    public void Init(INumpadInput defaultNumpad)
    {
        numpadInput = defaultNumpad;

        abacusCtrl = Singleton<DisplayController>.I.abacus;
        if (!gameSettings)
        {
            gameSettings = Singleton<DisplayController>.I.gameSettings;
        }

        homeworkBtn.gameObject.SetActive(Singleton<Session>.I.SettingsAvailable && !Singleton<Session>.I.IsGuest);
        statBtn.gameObject.SetActive(Singleton<Session>.I.SettingsAvailable);

        Singleton<SorobanAnimator>.I.Hello(null);

        // The settings are shown first: their reset reads the multiplier buttons, found only while active.
        Singleton<DisplayController>.I.GoSettings();
        gameSettings.ResetMultiplication();
        HideAllSubPanels();

        abacusCtrl.ToggleKnuckles(true);


        answerInput.text = string.Empty;
        answerInput.textComponent.color = Color.black;
        dateText.text = gameSettings.HWDateStr;
        answerInput.readOnly = true;
        answerInput.interactable = false;

        // Reset the inner replay system
        CancelInvoke(BlinkRMethodName);
        // Hidden explicitly because BlinkR only toggles visibility, so after CancelInvoke the mark
        // could otherwise be left on.
        repeatText.gameObject.SetActive(false);
        anotherTryPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets all variables to their initial state.
    /// </summary>
    public void OnReset()
    {
        if (!gameSettings)
        {
            gameSettings = Singleton<DisplayController>.I.gameSettings;
        }

        gameSettings.ResetMultiplication();
        // The count restarts at the full number of games; with GamesToPlay 10, the first InitGame
        // then uses multiplier index 0.
        gameCount = gameSettings.GamesToPlay;
    }

    public void OnQuit()
    {
        OnReset();
        Singleton<GameSelection>.I.GoStandardGames();
        Singleton<GameTypeIndicator>.I.ResetIndicator();
    }

    public void OnGameQuit()
    {
        // Quitting only interrupts the game while a task is open; before the first task and after
        // each submit this does nothing.
        if (blockExit)
        {
            return;
        }

        game.OnInterrupt();
    }

    /// <summary>
    /// args[0] must be the IGame and args[1] a SequenceMultiplyResponse; the casts throw on other
    /// types.
    /// </summary>
    public void Preset(params object[] args)
    {
        // 0: game
        // 1: response

        reusableArgs = args;

        game = (IGame)args[0];
        InitGame((SequenceMultiplyResponse)args[1]);
    }

    public void Reuse()
    {
        // Precondition: Preset must have run at least once, since this replays its stored
        // arguments.
        Preset(reusableArgs);
    }

    public void NextGame()
    {
        // Starts a fresh request with the same game, numpad and return action as the previous
        // OnStartGame.
        OnStartGame(GameType.Multiply, game, numpadInput, returnAction);
    }

    public void Finish(Vector2 gameStat)
    {
        Singleton<Session>.I.PlayingStopped();

        Singleton<GameTypeIndicator>.I.ToggleTrigger(true);

        if (showTimeCrt != null)
        {
            StopCoroutine(showTimeCrt);
        }

        // With no caller to return to, the panel resets itself to the settings view.
        if (returnAction == null)
        {
            Init(numpadInput);
            return;
        }

        returnAction(gameStat);
        // Cleared so the return action fires once per started game.
        returnAction = null;
    }

    public void OnStartGame(GameType gameType, IGame game, INumpadInput numpadInput, Action<Vector2> returnAction = null)
    {
        //Indicator toggle
        Singleton<GameTypeIndicator>.I.ToggleTrigger(false);

        dateText.text = gameSettings.HWDateStr;

        // Both injections are required; a null throws after only the indicator and date text have
        // changed.
        this.game = game ?? throw new NullReferenceException("Injection is Null");
        this.numpadInput = numpadInput ?? throw new NullReferenceException("Injection is Null");

        this.returnAction = returnAction;

        Singleton<DisplayController>.I.GoAbacusGame();

        if (showTimeCrt != null)
        {
            StopCoroutine(showTimeCrt);
        }

        HideAllSubPanels();

        // The timer bar is shown only for auto homework, matching the countdown branch in Update.
        timerBGImage.gameObject.SetActive(Singleton<Session>.I.IsHomeworkSet && Singleton<Session>.I.HomeworkType == HomeworkType.Auto);

        ActivateGamePanel();

        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameActionMultiply, null);

        UIPrimeController.GoLoadingPanel(true);

        anotherTry = true;

        // The sequence arrives asynchronously in SequenceReceived; the loading panel stays up
        // until InitGame hides it.
        Singleton<Session>.I.RequestMultiplicationSequense(
            gameSettings.Multipliers.ToArray(),
            (int)gameSettings.Capacity,
            SequenceReceived);
    }

    public void OnHomework()
    {
        // Homework opens only for the default role; other roles get a 1.5-second no_data popup.
        if (!Singleton<Session>.I.RoleId.Equals(Session.DEFAULT_ROLE_ID))
        {
            Singleton<PopupController>.I.Show(AppManager.GetLangString("no_data"), 1.5f);
            return;
        }

        UIPrimeController.GoLoadingPanel(true);
        Singleton<GameSelection>.I.GoHomework(true);
    }

    public void OnCapacity() 
    {
        HideAllSubPanels();
    }

    /// <summary>
    /// Called from the IGame to update the panel of games to play
    /// </summary>
    /// <param name="count">New amount of games to play</param>
    public void UpdateGameCount(int count)
    {
        gameCount = count;
        UpdateInGameCountText();
    }

    public void OnManualAnswerUpdate()
    {
        answerInput.text = answerInput.text.Trim();
    }

    public void OnManualSubmit()
    {
        // The numpad submits only while its object is active; HideAllSubPanels deactivates it.
        if (numpadInput.MyObject.activeSelf)
        {
            numpadInput.OnSubmit();
        }

        // The field is locked only when something was typed, so an empty submit leaves its state
        // unchanged.
        if (answerInput.text.Length > 0)
        {
            answerInput.interactable = false;
        }
    }

    public void OnSubmit()
    {
        // Setting blockExit first freezes answerTimer in Update and turns OnGameQuit into a no-op,
        // so the elapsed time below is final.
        blockExit = true;
        numpadInput.IsInteractable = false;

        // Elapsed seconds, truncated: with GameTime 30 and 12.7 seconds left this sends 17.
        game.ConfirmAnswer((int)(answerTimerTotal - answerTimer));
    }

    public void OnHelp()
    {
        // Needs a task to have been set up, since currentResponse is null before the first
        // InitGame.
        Singleton<AudioController>.I.PlayMultiplyHelp(currentResponse.factor);
    }

    public void SequenceReceived(SequenceMultiplyResponse response)
    {
        // Routed through Preset so Reuse can replay this response later.
        Preset(game, response);
    }

    /// <summary>
    /// InitGame is the function that is called when Soroban Multiply
    /// game is first initialized
    /// </summary>
    /// <param name="response">Contains a new sequence and its answer if any</param>
    private void InitGame(SequenceMultiplyResponse response)
    {
        // OnStartGame activates the game panel, which itself calls numpadInput.Init()

        UIPrimeController.GoLoadingPanel(false);

        // Created once and then reused; Reset below clears it for each task.
        if(activeCallbacks == null)
        {
            activeCallbacks = new ActiveCallbacks();
        }

        answerTimerTotal = gameSettings.GameTime;
        answerTimer = answerTimerTotal;

        // A null response still resets the timer and hides loading, but shows no task, and
        // blockExit keeps its value.
        if (response == null)
        {
            return;
        }

        if (showTimeCrt != null)
        {
            StopCoroutine(showTimeCrt);
        }

        abacusCtrl.ToggleKnuckles(true);
        currentResponse = response;
        answerInput.text = string.Empty;
        answerInput.textComponent.color = Color.black;
        answerInput.interactable = true;
        answerInput.readOnly = false;
        answerInput.Select();
        answerInput.ActivateInputField();

        // Outside homework the factor cycles through the chosen multipliers: with GamesToPlay 10,
        // gameCount 8 and three multipliers, (10 - 8) % 3 gives index 2.
        if (!Singleton<Session>.I.IsHomeworkSet)
        {
            int index = (gameSettings.GamesToPlay - gameCount) % gameSettings.Multipliers.Count;
            currentResponse.factor = gameSettings.Multipliers[index];
        }


        abacusCtrl.SetFactor(currentResponse.factor);
        answerInput.text = string.Empty;

        abacusCtrl.AnimateNumber(currentResponse.abacus);

        // Start stays pending until a Notify finishes it; Notify continues only when Finish
        // succeeds and nothing is left pending.
        activeCallbacks.Reset();
        activeCallbacks.Add(CallbackAction.Start);

        Singleton<Session>.I.StartTimer();

        // From here the answer timer runs in Update, and OnGameQuit can interrupt the game.
        blockExit = false;
        // A ShowTime of exactly 0 keeps the knuckles visible; any other value hides them once that
        // wait ends.
        if (!gameSettings.ShowTime.Equals(0f))
        {
            showTimeCrt = StartCoroutine(ShowTimeWait());
        }

        numpadInput.Init(answerInput, this);
        numpadInput.IsInteractable = true;

        // Hands the game the shared activeCallbacks, the running show-time coroutine and the
        // replay widgets along with the blink method name.
        game.Init(
            this, gameSettings,
            activeCallbacks, currentResponse,
            abacusCtrl, showTimeCrt,
            repeatText, answerInput, BlinkRMethodName,
            anotherTryPanel);
    }

    /// <summary>
    /// Called when an asynchronous step reports back. A failed step is only logged and its action
    /// stays pending, so the submit stays unfinished.
    /// </summary>
    public void Notify(bool isOk, CallbackAction callbackAction)
    {
        if (!isOk)
        {
            Utils.LogHelper.ReportWarning(
                $"Recieved {isOk} on {callbackAction} callback action!");
            return;
        }

        // Continues only when Finish returns true and no other action is still pending.
        if ((activeCallbacks.Finish(callbackAction) == false)
            || activeCallbacks.IsNotEmpty())
        {
            return;
        }

        RestOfSubmitProcess();
    }

    /// <summary>
    /// Called when the replay is accepted
    /// </summary>
    public override void OnAcceptReplay()
    {
        base.OnAcceptReplay();

        // Shows the repeat mark and toggles it every second after a one-second delay, until Init
        // cancels the invoke.
        repeatText.gameObject.SetActive(true);
        InvokeRepeating(BlinkRMethodName, 1, 1);
        // After the session timer is reverted, currentResponse is passed back through
        // SequenceReceived, so the same abacus number is shown again.
        Singleton<Session>.I.RevertTimer();

        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameActionOverallView, null);

        // Go again
        SequenceReceived(currentResponse);
    }

    public override void OnDenyReplay()
    {
        base.OnDenyReplay();

        // DataSave is added before registering, so Notify cannot finish the submit until DataSave
        // itself is finished.
        activeCallbacks.Add(CallbackAction.DataSave);

        // The correct answer is the abacus number times the factor; an answer that doesn't parse,
        // such as an empty field, is sent as -1.
        var solution = currentResponse.abacus * currentResponse.factor;
        if (!int.TryParse(answerInput.text.Trim(), out var userAnswer))
        {
            userAnswer = -1;
        }

        Singleton<HomeworkController>.I.RegisterResult(
            GameType.Multiply,
            callbackObj: this,
            correctAnswer: solution,
            inputAnswer: userAnswer,
            time: (int)(answerTimerTotal - answerTimer),
            factor: currentResponse.factor);
    }

    /// <summary>
    /// Shows the first panel and pre-game camera and hides the game panel and numpad; numpadInput
    /// must already be set.
    /// </summary>
    public void HideAllSubPanels()
    {
        firstPanel.gameObject.SetActive(true);
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame, null);
        multiplyGamePanel.gameObject.SetActive(false);
        numpadInput.MyObject.SetActive(false);
    }

    protected override void DeactivateReplay()
    {
        // Finishing SubmitWait here does not run RestOfSubmitProcess; only Notify does.
        anotherTry = false;
        activeCallbacks.Finish(CallbackAction.SubmitWait);
        anotherTryPanel.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Auto homework counts down visibly; once time runs out, OnManualSubmit is called every
        // frame until blockExit is set.
        if (Singleton<Session>.I.IsHomeworkSet &&
            Singleton<Session>.I.HomeworkType == HomeworkType.Auto &&
            !blockExit)
        {
            timerImage.fillAmount = answerTimer / answerTimerTotal;

            answerTimer -= Time.deltaTime;
            if (answerTimer <= 0)
            {
                OnManualSubmit();
            }
        }
        // Elsewhere there is no countdown, but the answer time still counts for the result.
        else if (!blockExit)
            answerTimer -= Time.deltaTime;

        // Enter or keypad Enter submits while the answer field is interactable.
        if (answerInput.interactable)
        {
            if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnManualSubmit();
            }
        }
    }

    /// <summary>
    /// Initializes the numpad as soon as the panel is active, before the sequence arrives.
    /// </summary>
    private void ActivateGamePanel()
    {
        Singleton<UIPrimeController>.I.ShowARPanel(false);

        firstPanel.gameObject.SetActive(false);
        multiplyGamePanel.gameObject.SetActive(true);
        numpadInput.Init(answerInput, this);
    }

    private void UpdateInGameCountText()
    {
        // The count shows for exactly the SorobanOlympicGame type (a subclass doesn't match) or
        // outside auto homework, and never for guests; a null game counts as not Olympic.
        bool isEnable = (typeof(SorobanOlympicGame) == game?.GetType() ||
                         Singleton<Session>.I.HomeworkType != HomeworkType.Auto)
                        && !Singleton<Session>.I.IsGuest;

        inGameCountBckg.SetActive(isEnable);
        inGameCountText.text = isEnable ? gameCount.ToString() : string.Empty;
    }

    private void RestOfSubmitProcess()
    {
        // The game may change gameCount through the ref parameter, so the label is refreshed
        // afterwards.
        game.RestConfirmAnswer(ref gameCount);

        UpdateInGameCountText();
    }

    private IEnumerator ShowTimeWait()
    {
        // Uses scaled time, so the wait stretches with Time.timeScale.
        yield return new WaitForSeconds(gameSettings.ShowTime);

        abacusCtrl.ToggleKnuckles(false);
    }

    private void BlinkR()
    {
        // Flips visibility on each one-second tick, so a full blink cycle takes two seconds.
        repeatText.gameObject.SetActive(!repeatText.gameObject.activeSelf);
    }
}
