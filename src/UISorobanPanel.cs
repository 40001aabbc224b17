/*
 * Runs the soroban sequence games from their settings panel. OnStartGame stores the game, numpad
 * and return action, sets the games-to-play counter and calls NextGame. NextGame either requests a
 * sequence from Session, whose numbers SequenceCallback parses and hands to the game panel, or,
 * for homework on the new API, presets the game panel at once with an empty sequence.
 * RegisterResult writes an answer through Session and forwards the outcome to the stored callback
 * object. The repeat button colour and its localized label follow gameSettings.IsRepeat.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UISorobanPanel : MonoBehaviour, IGameStarter
{
    public UISorobanGamePanel sorobanGamePanel;

    [SerializeField]
    private TextMeshProUGUI repeatText;
    [SerializeField]
    private Button homeworkBtn;
    [SerializeField]
    private Button statBtn;
    [SerializeField]
    private Button repeatButton;

    /// <summary>
    /// Games left in this run; set from GamesToPlay in OnStartGame, lowered by GamePlayed and
    /// passed to each Preset.
    /// </summary>
    private int gameCountProgress;

    /// <summary>
    /// Object told about the last RegisterResult; each call replaces it, so only the latest request
    /// is notified.
    /// </summary>
    private ICallback callbackObj;
    private GameType currentGameType;
    private IGame currentGame;
    private INumpadInput currentNumpadInput;
    private Action<Vector2> returnAction;
    private GameSettings gameSettings;

    /// <summary>
    /// Keeps the language handler from being added twice or removed when it was never added.
    /// </summary>
    private bool langChangeSubscribed;

    private void OnEnable()
    {
        if (!langChangeSubscribed)
        {
            Session.OnLanguageChange += UpdateLanguage;
            langChangeSubscribed = true;
        }
    }

    private void OnDisable()
    {
        if (langChangeSubscribed)
        {
            Session.OnLanguageChange -= UpdateLanguage;
            langChangeSubscribed = false;
        }
    }

    /// <summary>
    /// Initialize the soroban settings panel
    /// Called also when the panel has finished the previous game
    /// </summary>
    public void Init()
    {
        //Indicator toggle
        Singleton<GameTypeIndicator>.I.ToggleTrigger(true);

        if (!gameSettings)
        {
            gameSettings = Singleton<DisplayController>.I.gameSettings;
        }

        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame, null);
        sorobanGamePanel.gameObject.SetActive(false);

        // Hello is called only when the animator isn't already playing a queue.
        if (!Singleton<SorobanAnimator>.I.PlayingQueue)
        {
            Singleton<SorobanAnimator>.I.Hello(null);
        }

        gameSettings.CalculateId = 2;

        UpdateRepeatText();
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

        // Resets the plus/minus settings, then refreshes the buttons and clears the homework id
        // for the configured game type.
        gameSettings.ResetPlusMinus();

        homeworkBtn.gameObject.SetActive(Singleton<Session>.I.SettingsAvailable && !Singleton<Session>.I.IsGuest);
        statBtn.gameObject.SetActive(Singleton<Session>.I.SettingsAvailable);

        UpdateBtnColor(repeatButton, gameSettings.IsRepeat);
        UpdateRepeatText();

        Singleton<Session>.I.SetHomeworkId(gameSettings.GameType, string.Empty);
    }

    /// <summary>
    /// Counter for amount of games played of the game type
    /// </summary>
    public void GamePlayed()
    {
        // Only decrements; OnStartGame resets it, and nothing here stops it at zero.
        gameCountProgress--;
    }

    public void OnRepeat()
    {
        // Toggling repeat also clears the homework id, as OnReset does.
        gameSettings.IsRepeat = !gameSettings.IsRepeat;
        UpdateRepeatText();
        UpdateBtnColor(repeatButton, gameSettings.IsRepeat);
        Singleton<Session>.I.SetHomeworkId(gameSettings.GameType, string.Empty);
    }

    public void OnHomeworkLoad()
    {
        // Only the default role may load homework; others get a 1.5-second no_data popup.
        if (!Singleton<Session>.I.RoleId.Equals(Session.DEFAULT_ROLE_ID))
        {
            Singleton<PopupController>.I.Show(AppManager.GetLangString("no_data"), 1.5f);
            return;
        }

        UIPrimeController.GoLoadingPanel(true);
        GameSelection.PressHomeworkButton = true;
        Singleton<GameSelection>.I.GoHomework(true);
    }

    public void OnStartGame(GameType gameType, IGame game, INumpadInput numpadInput, Action<Vector2> returnAction = null)
    {
        // gameType: GameType (tells if its Division, Subtraction etc)
        currentGameType = gameType;
        // Throws on a null game or numpad after the game type has already been stored.
        currentGame = game ?? throw new NullReferenceException("Injection is Null");
        currentNumpadInput = numpadInput ?? throw new NullReferenceException("Injection is Null");

        Singleton<DisplayController>.I.GoNumericGame();

        this.returnAction = returnAction;

        UIPrimeController.GoLoadingPanel(true);

        if (gameSettings == null)
        {
            gameSettings = Singleton<DisplayController>.I.gameSettings;
        }

        // Determine the amount of game should play
        gameCountProgress = gameSettings.GamesToPlay;

        // Actually start the games proceedings
        NextGame();
    }

    public void NextGame()
    {
        // A sequence is requested unless homework is set and the new API is active; in that case
        // the panel starts with no numbers of its own.
        if (!Singleton<Session>.I.IsHomeworkSet || !Session.IsNewApi)
        {
            Singleton<Session>.I.RequestSorobanSequence
            (
            gameSettings.ThemeIds.ToArray(),  // themes
            currentGameType,                  // gameType
            SorobanUtility.actionsArray[gameSettings.ActionsId],
            gameSettings.Capacity,
            gameSettings.OptypeStr,
            gameSettings.OpnumStr,
            gameSettings.RandomNumbers,       // randomNumbers
            SequenceCallback,
            null
            );
        }
        else
        {
            // Loading is hidden here directly, since no request callback will do it.
            UIPrimeController.GoLoadingPanel(false);
            Singleton<UIPrimeController>.I.GoSorobanGamePanel();
            sorobanGamePanel.Preset(
                currentGame, currentNumpadInput,
                new int[0],
                currentGameType,
                gameSettings.SpeedValue,
                gameSettings.IsRepeat, gameSettings.OneString, true,
                gameCountProgress,
                gameSettings.HWDateStr,
                gameSettings.CalculateId, returnAction
            );
        }
    }

    public void OnStartInternal()
    {
        Singleton<PopupController>.I.Show("Internal generation is not supported", 1.5f);
    }

    public void OnQuit()
    {
        // Only OneString is reset on quit; other settings stay for the next visit.
        gameSettings.OneString = false;

        Singleton<GameSelection>.I.GoStandardGames();
        Singleton<GameTypeIndicator>.I.ResetIndicator();
    }

    public void RegisterResult(int correctAnswer, int inputAnswer, ICallback callbackObj)
    {
        // Stored before the request so RegisteredResult can notify it when Session calls back.
        this.callbackObj = callbackObj;

        Singleton<Session>.I.RequestWriteResult(
        RegisteredResult,                 // callback for the result
        gameSettings.ThemeIds.ToArray(),
        currentGameType,                  // GameType further specifies the session request
        gameSettings.SpeedValue,
        gameSettings.CalculateId,
        (int)gameSettings.Capacity,       // capacity also further specifies the session request
        correctAnswer,
        inputAnswer,
        gameSettings.OneString,
        gameSettings.OptypeStr,
        gameSettings.OpnumStr,
        SorobanUtility.actionsArray[gameSettings.ActionsId]);
    }

    private void UpdateLanguage()
    {
        UpdateRepeatText();
    }

    /// <summary>
    /// As the name implies this is a callback function used within
    /// OnStartGame when request for new sequence is succesfull. This
    /// function then initiates a new sequence game.
    /// </summary>
    /// <param name="response">A sequense string that is parsed to integers array</param>
    private void SequenceCallback(SequenceResponse response)
    {
        // Hidden first so a failed request doesn't leave the loading panel up; a null response or
        // sequence then ends here with nothing started.
        UIPrimeController.GoLoadingPanel(false);

        if (response?.sequence == null)
        {
            return;
        }

        int[] sequenceNumbers = SorobanUtility.ParseSequenceStr(response.sequence);

        Singleton<UIPrimeController>.I.GoSorobanGamePanel();
        // Same Preset call as the homework branch of NextGame, but with the parsed numbers.
        sorobanGamePanel.Preset(
            currentGame, currentNumpadInput,
            sequenceNumbers,
            currentGameType,
            gameSettings.SpeedValue,
            gameSettings.IsRepeat, gameSettings.OneString, true,
            gameCountProgress,
            gameSettings.HWDateStr,
            gameSettings.CalculateId, returnAction
        );
    }

    private void RegisteredResult(bool isOk)
    {
        // Reports the outcome of the write as a DataSave step.
        callbackObj.Notify(isOk, CallbackAction.DataSave);
    }

    private void UpdateRepeatText()
    {
        repeatText.text =
            gameSettings.IsRepeat ?
            AppManager.GetLangString("repeatTextON") :
            AppManager.GetLangString("repeatTextOFF");
    }

    private void UpdateBtnColor(Button button, bool isActive)
    {
        // Active buttons are white and inactive ones grey, set on the button's Image.
        button.GetComponent<Image>().color = isActive ? Color.white : Color.grey;
    }

    private void UpdateArrayBtnColor(Button[] btns, bool isActive)
    {
        foreach (var item in btns)
        {
            UpdateBtnColor(item, isActive);
        }
    }
}
