/*
 * Keeps references to every top-level screen and switches between them. Most Go methods call
 * UpdateActiveAll(false) to hide everything, which also hides the profile and AR panels, then turn
 * on the target screen and show those overlays again where needed. The stat, timer and feedback
 * toggles leave other screens as they are. The loading, confirm and offline panels go through
 * UIPanelManager instead, and the controller's object survives scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class UIPrimeController : Singleton<UIPrimeController>
{
    public UIGreetings greetingsPanel;
    public UIAdPanel adPanel;
    public UIUserTypePanel userTypePanel;
    public UIAuthorizationPanel authorizationPanel;
    public UIGameTypePanel gameTypePanel;
    public RectTransform homeworkPanel;
    public UIMapPanel mapPanel;
    public UISchoolPanel schoolPanel;
    public UIGuessNumberPanel guessNumberPanel;
    public UILoadingPanel loadingPanel;
    public UISorobanPanel sorobanPanel;
    public UISorobanGamePanel sorobanGamePanel;
    public UISorobanMultiplyPanel sorobanMultiplyPanel;
    public UIOlympicPanel olympicGenericPanel;
    public UIStatPanel sorobanStatPanel;
    public UIOlympicLadder olympicLadder;
    public UINumpadInput numpadPanel;
    public UIOlympicInput olympicInputPanel;
    public UIKeyboardInput keyboardPanel;
    public UITimerPanel timerPanel;
    public UIProfilePanel profilePanel;
    public RectTransform arCallPanel;
    public UIFeedbackPanel feedbackPanel;
    public UIOfflinePanel offlinePanel;
    public UIConfirmPanel confirmPanel;
    public RectTransform emptyPanel;
    /// <summary>
    /// When true, UpdateActiveAll leaves the confirm panel in its current state.
    /// </summary>
    public bool needConfirmPanel = false;
    void Awake()
    {
        DontDestroyOnLoad(this);
    }
    void Start()
    {

    }

    /// <summary>
    /// A guest on the ad panel quits the session; anyone else, or a guest on another screen, is
    /// sent to the ad panel first.
    /// </summary>
    public void QuitApp()
    {
        if (adPanel.gameObject.activeSelf && Singleton<Session>.I.IsGuest)
        {
            Singleton<Session>.I.Quit();
        }
        else
        {
            GoAdPanel();
        }
    }

    public void ResetLanguage()
    {
    }

    public void ChangeLanguage(int lang)
    {
        Singleton<Session>.I.ChangeLanguage((SystemLanguage)lang);
        ResetLanguage();
    }

    public void GoGreetings()
    {
        UpdateActiveAll(false);
        greetingsPanel.gameObject.SetActive(true);
    }

    public void GoEmpty()
    {
        UpdateActiveAll(false);
        emptyPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Static and routed through UIPanelManager, so unlike the other Go methods it does not hide
    /// the current screen.
    /// </summary>
    public static void GoLoadingPanel(bool isLoading)
    {
        UI.UIPanelManager.I.SetActive<UILoadingPanel>(isLoading);
    }

    public void GoAdPanel()
    {
        UpdateActiveAll(false);
        adPanel.gameObject.SetActive(true);
    }

    public void GoUserTypePanel()
    {
        UpdateActiveAll(false);
        userTypePanel.gameObject.SetActive(true);
    }

    public void GoAuthorizationPanel()
    {
        UpdateActiveAll(false);
        authorizationPanel.gameObject.SetActive(true);
        authorizationPanel.Init();
    }

    /// <summary>
    /// ShowProfilePanel must come after UpdateActiveAll, which switches the profile panel off. Max
    /// topic ids are refreshed before the game type panel appears.
    /// </summary>
    public void GoGameTypePanel()
    {
        UpdateActiveAll(false);
        ShowProfilePanel(true);
        Singleton<Session>.I.UpdateMaxTopicIds();
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameSelection);
        gameTypePanel.gameObject.SetActive(true);
    }

    public void GoHomeworkPanel()
    {
        UpdateActiveAll(false);
        ShowProfilePanel(true);
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameSelection);
        Singleton<HomeworkController>.I.submitButton.enabled = true;
        // The homework panel is shown together with the game type panel rather than replacing it.
        homeworkPanel.gameObject.SetActive(true);
        gameTypePanel.gameObject.SetActive(true);
    }

    public void GoMap(AsyncOperation param = null)
    {
        UpdateActiveAll(false);
        ShowProfilePanel(true);
        mapPanel.gameObject.SetActive(true);
    }

    public void GoSchool()
    {
        UpdateActiveAll(false);
        schoolPanel.gameObject.SetActive(true);
        schoolPanel.Init();
    }

    public void GoGuessNumber()
    {
        UpdateActiveAll(false);
        ShowARPanel(true);
        ShowProfilePanel(true);
        guessNumberPanel.gameObject.SetActive(true);
        guessNumberPanel.Init(numpadPanel);
    }

    /// <summary>
    /// The panel is made active before OnReset and Init run, and a requested reset happens before
    /// Init.
    /// </summary>
    public void GoSoroban(bool reset = false)
    {
        UpdateActiveAll(false);
        ShowARPanel(true);
        ShowProfilePanel(true);
        sorobanPanel.gameObject.SetActive(true);
        if (reset) sorobanPanel.OnReset();
        sorobanPanel.Init();
    }

    public void GoSorobanGamePanel()
    {
        UpdateActiveAll(false);
        ShowProfilePanel(true);
        sorobanGamePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// With init false the multiply panel is shown again without calling Init.
    /// </summary>
    public void GoSorobanMultiply(bool init = true)
    {
        UpdateActiveAll(false);
        ShowARPanel(true);
        ShowProfilePanel(true);
        sorobanMultiplyPanel.gameObject.SetActive(true);
        if (init)
            sorobanMultiplyPanel.Init(numpadPanel);
    }

    /// <summary>
    /// Returns the panel so the caller can reach its numpad and game counter.
    /// </summary>
    public UIOlympicPanel GoOlympic()
    {
        UpdateActiveAll(false);
        ShowARPanel(true);
        ShowProfilePanel(true);
        olympicGenericPanel.gameObject.SetActive(true);
        return olympicGenericPanel;
    }

    /// <summary>
    /// Does not hide other screens; the stat panel is shown over them and initialized each time it
    /// is shown.
    /// </summary>
    public void GoSorobanStatPanel(bool isActive)
    {
        sorobanStatPanel.gameObject.SetActive(isActive);
        if (isActive)
            sorobanStatPanel.Init();
    }

    public void GoSorobanNewStatPanel(bool isActive,School.Mode mode=School.Mode.Default,System.Collections.Generic.List<StatItem> byDates = null)
    {
        GoSorobanStatPanel(isActive);
    }

    public void GoTimerPanel(bool isActive)
    {
        timerPanel.gameObject.SetActive(isActive);
        // Init runs only for the old API; its flag is true when the session's homework type is
        // Auto.
        if (isActive && Session.IsOldApi)
            timerPanel.Init(Singleton<Session>.I.HomeworkType == HomeworkType.Auto);
    }

    public void GoConfirmPanel(System.Action yes, System.Action no, string text = "", string yesButtonText = "")
    {
        UI.UIPanelManager.I.Show<ConfirmPanel>().Init(text, yes, null, no != null, no);
    }

    public void GoOfflinePanel(bool isActive)
    {
        // Only showing is handled; a false argument does nothing.
        if (isActive)
        {
            UI.UIPanelManager.I.CheckPanel<UIOfflinePanel>();
            return;
        }
    }

    public void FeedbackToggle(bool isActive)
    {
        feedbackPanel.gameObject.SetActive(isActive);
        // Init runs when the panel is hidden as well as when it is shown.
        feedbackPanel.Init();
    }

    public void ShowARPanel(bool isActive)
    {
        // The AR panel appears only when requested, the user is not a guest and the session's
        // ArCityEnable flag is set.
        bool show = isActive && !Singleton<Session>.I.IsGuest && Singleton<Session>.I.ArCityEnable;
        arCallPanel.gameObject.SetActive(show);
    }
    public void ShowProfilePanel(bool isActive)
    {
        profilePanel.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Sets every screen to one state; with true, the AR panel still depends on the guest and flag
    /// checks in ShowARPanel.
    /// </summary>
    public void UpdateActiveAll(bool isActive)
    {
        greetingsPanel.gameObject.SetActive(isActive);
        adPanel.gameObject.SetActive(isActive);
        userTypePanel.gameObject.SetActive(isActive);
        authorizationPanel.gameObject.SetActive(isActive);
        gameTypePanel.gameObject.SetActive(isActive);
        homeworkPanel.gameObject.SetActive(isActive);
        mapPanel.gameObject.SetActive(isActive);
        schoolPanel.gameObject.SetActive(isActive);
        guessNumberPanel.gameObject.SetActive(isActive);
        loadingPanel.gameObject.SetActive(isActive);
        sorobanPanel.gameObject.SetActive(isActive);
        sorobanGamePanel.gameObject.SetActive(isActive);
        sorobanMultiplyPanel.gameObject.SetActive(isActive);
        olympicGenericPanel.gameObject.SetActive(isActive);
        sorobanStatPanel.gameObject.SetActive(isActive);
        olympicLadder.gameObject.SetActive(isActive);
        feedbackPanel.gameObject.SetActive(isActive);
        numpadPanel.gameObject.SetActive(isActive);
        olympicInputPanel.gameObject.SetActive(isActive);
        keyboardPanel.gameObject.SetActive(isActive);
        offlinePanel.gameObject.SetActive(isActive);
        if (!needConfirmPanel)
            confirmPanel.gameObject.SetActive(isActive);
        emptyPanel.gameObject.SetActive(isActive);
        // The empty panel's Image is disabled every time, so showing the panel draws no
        // background.
        emptyPanel.GetComponent<Image>().enabled = false;
        ShowARPanel(isActive);
        ShowProfilePanel(isActive);
    }
}
