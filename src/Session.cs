/*
 * Keeps one persistent Session object holding the current user's credentials, role, status,
 * language, display preferences and auto-homework timer, and sends the app's server requests as
 * coroutines. Each public Request method starts a coroutine. The coroutine builds a form or query,
 * awaits ApiHelper.SendRequest or a UnityWebRequest, and parses the JSON. It updates shared fields
 * such as homeworkIds, currentSequenceResponse or the timer, then hands the result to the caller's
 * callback. Startup runs Start, then Init, then LogOut, which resets the session to guest
 * credentials. Login results flow through SetUserCredentials into ProfileSelectCallback. Game
 * loading goes from LoadBundles through RequestBundlesUrl and assetLoader to
 * FinishedLoadingBundles. Many branches depend on the static IsNewApi flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Api;
using AR.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Utils;
using Object = System.Object;
using AutoHWMapAltResponse = Prilenex.AutoHWMapAltResponse;

// это основной класс, который управляет всем остальным

/// <summary>
/// Manages overall state of the app and processes web requests.
/// </summary>
public class Session : Singleton<Session>
{
    /// <summary>
    /// Old-API requests build their address by appending one of the relative endpoint paths below
    /// to this base, so the paths carry no leading slash. The two asset-bundle endpoints are the
    /// exception; they are joined to ApiHelper.serverUrl instead.
    /// </summary>
    public const string SERVER_URL = "https://api-dev.abacus-school.example/";
    private const string AUTH_URL = "api/authorization";
    private const string DED_ASSET_BUNDLE_URL = "unity/getDedAsset";
    private const string STATIC_ASSET_BUNDLE_URL = "unity/getStaticAsset";
    private const string PUSH_MESSAGE_URL = "api/getMessage";
    private const string SEQUENCE_PM_REQUEST_URL = "api/getDedSeq";
    /// <summary>
    /// GetGameSequenceCrt uses this endpoint only for Plus and Minus games; every other game type
    /// goes to SEQUENCE_PM_REQUEST_URL.
    /// </summary>
    private const string SEQUENCE_P_M_REQUEST_URL = "api/getFlashSeq";
    private const string SEQUENCE_MULT_REQUEST_URL = "api/getMultSeq";
    private const string HOMEWORK_URL = "api/loadHW";
    /// <summary>
    /// LoadManualHomeworkCrt picks this endpoint only for GameType.Multiply, and it leaves out the
    /// game_type field for that case.
    /// </summary>
    private const string HOMEWORK_MULT_URL = "api/loadMultHW";
    private const string AUTO_HOMEWORK_MAP = "api/getAutoHWMap";
    private const string AUTO_HOMEWORK_SET = "api/getAutoHWSet";
    private const string AUTO_HOMEWORK_STAT = "api/writeAutoHWStat";
    private const string SCHOOL_SETTINGS = "api/getTopicDigits";
    private const string OLYMPIC_AVAILABILITY = "api/accessOlympiad";
    private const string STAT_URL = "api/writeStat";
    private const string STAT_MULT_URL = "api/writeMultStat";
    private const string SAVE_OLYMPIC_RESULT = "api/saveOlympiadInfo";
    private const string GET_OLYMPIC_STAT = "api/getOlympiadInfo";
    private const string GET_STAT_URL = "api/getStatNew";
    private const string GET_MULT_STAT_URL = "api/getMultStat";
    private const string PROFILE_SELECT = "api/profile-select";

    /// <summary>
    /// The card endpoints are called with GET and a query string carrying type, token and sometimes
    /// lang, rather than with a posted form.
    /// </summary>
    private const string GET_ALL_CARDS = "api/all-cards";
    private const string ACCESS_AR = "api/accessAr";
    private const string GET_ALL_CARDS_STUDENT = "api/all-cards-student";
    private const string GET_CARD_INFO = "api/card-info";
    private const string GET_CURRENT_CARD = "api/current-card";
    private const string ACCESS_CYNOTIA = "api/access-cynotia";
    /// <summary>
    /// SendFeedback falls back to this recipient when the user is a guest or no franchise email was
    /// received with the credentials.
    /// </summary>
    private const string DEFAULT_FEEDBACK_EMAIL = "feedback@abacus-school.example";

    /// <summary>
    /// ProfileSelectCallback raises this with true for a signed-in user and false for a guest,
    /// after Token and RoleId have been updated.
    /// </summary>
    public static event Action<bool> OnPermissionsChange;
    /// <summary>
    /// The argument is the number of timer segments still left when the map arrives, computed as
    /// CeilToInt(remainder / duration × homeworkTotalParts).
    /// </summary>
    public static event Action<int> OnHomeworkMapRecieved;
    /// <summary>
    /// AutoHWCountDown raises this only when the segment count drops, so subscribers see each
    /// smaller value once.
    /// </summary>
    public static event Action<int> OnHomeworkTimerPartUpdated;
    public static event Action OnManualHomeworkPartRecieved;
    /// <summary>
    /// Raised last in ChangeLanguage, after the texts are loaded and every LocalizationHelper under
    /// UIPrimeController has refreshed.
    /// </summary>
    public static event Action OnLanguageChange;

    /// <summary>
    /// Starts as the guest token. IsGuest also treats a null Token as a guest.
    /// </summary>
    public string Token { get; set; } = DEFAULT_TOKEN;
    /// <summary>
    /// Set only in ProfileSelectCallback, either copied from role_id (new API) or mapped from the
    /// role string (old API).
    /// </summary>
    public int RoleId { get; private set; } = DEFAULT_ROLE_ID;
    public string UserName { get; set; } = string.Empty;
    public static string DEFAULT_TOKEN = "GUEST";
    /// <summary>
    /// OnMainSceneLoaded and IsOlympicAvailable compare RoleId with this value to unlock homework
    /// and olympiad features.
    /// </summary>
    public static int DEFAULT_ROLE_ID = 5;
    /// <summary>
    /// Under the old API a role equal to this string maps to DEFAULT_ROLE_ID, and any other role
    /// maps to 0.
    /// </summary>
    public static string OLD_DEFAULT_ROLE = "student";
    /// <summary>
    /// For the old API, ProfileSelectCallback overwrites this from the user's hw_type string.
    /// </summary>
    public HomeworkType HomeworkType = HomeworkType.Manual;

    public static string LANGUAGE_PATH = "LanguageTexts/SorobanLang";
    public static SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;
    /// <summary>
    /// Start restores this from the "language" pref, and ChangeLanguage replaces it.
    /// </summary>
    public SystemLanguage Language { get; private set; } = SystemLanguage.English;
    public static string AUDIO_PATH = "Audio/";
    public static string NOTES_PATH = "Audio/Notes/";
    public static string AUDIO_NUMBERS_PATH = "Numbers/";

    public EventManager EventManager { get { return eventManager; } }
    public AssetLoader AssetLoader { get { return assetLoader; } }
    /// <summary>
    /// Filled by LoadSorobanAnimationLengths as a map from clip name to clip length, with the Idle
    /// clip left out.
    /// </summary>
    public Dictionary<string, float> AnimationLengths { get; private set; }
    public bool IsHomeworkSet { get; set; }
    /// <summary>
    /// Set true when a sequence is requested and cleared by PlayingStopped.
    /// </summary>
    public bool IsBusyPlaying { get; private set; }
    /// <summary>
    /// Stays -1 until credentials are applied, then holds user.status. SettingsAvailable reads it.
    /// </summary>
    private int status = -1;
    /// <summary>
    /// Stored by RequestAutoHomework and sent back as set_id by WriteAutoHWStatCrt.
    /// </summary>
    private string currentSetId = string.Empty;

    /// <summary>
    /// Status 0 counts under both APIs. Status 7, which guests receive, also counts under the new
    /// API; for example, status 7 gives true with IsNewApi and false without it.
    /// </summary>
    public bool SettingsAvailable { get { return IsNewApi ? (status == 0 || status == 7) : (status == 0); } }
    
    /// <summary>
    /// Filled asynchronously by the GetIP coroutine that Init starts. LoginCrt sends whatever it
    /// holds at that moment, which may still be empty.
    /// </summary>
    [NonSerialized] public string myIP = string.Empty;
    public bool IsGuest { get { return Token == null || Token.Equals(DEFAULT_TOKEN); } }
    public string CurrentEmail { get; set; }
    /// <summary>
    /// Taken from the credentials' franch_email. A non-empty value replaces the default feedback
    /// recipient for signed-in users.
    /// </summary>
    private string contactFranchizeEmail = string.Empty;
    /// <summary>
    /// The first ResetSession shows the greetings panel; every later one shows the user type panel.
    /// </summary>
    private bool freshStart = true;
    public static bool ShowHints { get; private set; }
    private int currentBriefIndex;
    /// <summary>
    /// Remaining auto-homework time in seconds. AutoHWCountDown lowers it by Time.deltaTime each
    /// frame, and UpdateTimerOnCorrectAnswer lowers it by a bonus.
    /// </summary>
    public float AutoHWTimer { get; set; }

    // статические данные, которые не меняются с течением времени (разрядность\тема арифметики)
    #region Static Data

    public int maxTopicId = 2;
    /// <summary>
    /// ResetUser sets this back to 1. OnSettingsLoaded replaces it with the parsed digits value.
    /// </summary>
    int maxCapacity = 1;
    /// <summary>
    /// maxTopicId starts at 2, returns to 2 in ResetUser, and is replaced by the school settings'
    /// topic value; UpdateMaxTopicIds uses 11 when settings fail to load.
    /// </summary>
    public int MaxTopicId { get { return maxTopicId; } }
    /// <summary>
    /// Reports the constant 4; the maxCapacity field does not feed this property.
    /// </summary>
    public int MaxCapacity { get { return 4; } }

    //доступ к олимпиаде
    bool olympicAvailable = true;

    /// <summary>
    /// All four conditions must hold: the olympiad flag, a non-guest token, the default role, and
    /// maxTopicId of at least 8. For example, maxTopicId 7 gives false even for an eligible
    /// student.
    /// </summary>
    public bool IsOlympicAvailable
    {
        get
        {
            return olympicAvailable && !IsGuest && RoleId.Equals(DEFAULT_ROLE_ID) &&
                   maxTopicId >= 8;
        }
    }

    // доступность AR технологии
    bool arAvailable = true;

    /// <summary>
    /// True when the AR flag is set, or when a HomeworkController instance exists and its
    /// LastCyclesCount is 5 or more.
    /// </summary>
    public bool IsARAvailable
    {
        get
        {
            return arAvailable ||
                   (Singleton<HomeworkController>.I != null && Singleton<HomeworkController>.I.LastCyclesCount >= 5);
        }
    }

    public static bool IsOldApi { get { return !IsNewApi; } }

    #endregion

    //опции (данные которые изменяются ходом игры)
    #region Dynamic Data

    public string Login
    {
        // While the guest token is active, this returns DEFAULT_TOKEN and ignores any stored
        // _login value.
        get
        {
            if (Token == DEFAULT_TOKEN)
            {
                return DEFAULT_TOKEN;
            }

            return _login;
        }
        set { _login = value; }
    }

    public string CurrentPassword { get; set; }
    // ID текущего пользователя
    public string UserKey => Singleton<FirebaseHelper>.I.mode == FirebaseConnectionMode.Offline? Login.Replace("@", "_") + "_" + (IsGuest? "Guest" : UserName) : Singleton<FirebaseHelper>.I.currentUser.UserId;
    /// <summary>
    /// True whenever winStreak is a multiple of winStreakNumber, including a streak of 0. For
    /// example, with winStreakNumber 5, a streak of 10 gives true. winStreakNumber must not be 0,
    /// because the modulo would throw DivideByZeroException.
    /// </summary>
    public bool IsWinStreakBonus { get { return winStreak % winStreakNumber == 0; } }
    #endregion

    #region FPS AND VSYNC OPTIONS

    /// <summary>
    /// Pref keys for the frame-rate and VSync choices. Start reads them and SetFPS and SetVSync
    /// write them.
    /// </summary>
    private const string framePerSecond = "FramesPerSecond";
    private const string verticalSync = "VSync";
    /// <summary>
    /// Choices the settings UI indexes through GetFrameRateId. In Unity, a targetFrameRate of -1
    /// means the platform default rate.
    /// </summary>
    public static int[] FrameRates = { 30, 60, -1 };

    #endregion
    #region Bundles
    Lang langObj => AppManager.langObj;

    [SerializeField] private int winStreakNumber;
    /// <summary>
    /// The number of segments the auto-homework timer bar is split into. It scales the
    /// remaining-time fraction into the part counts sent by the timer events.
    /// </summary>
    [SerializeField] private int homeworkTotalParts;
    [SerializeField] private AssetLoader assetLoader;
    [SerializeField] private EventManager eventManager;

    public string _str;
    /// <summary>
    /// Per-user auto-homework statistics. LoadAutoHomeworkCrt configures and loads them, and
    /// RequestWriteAutoHWResult updates and saves them on each answer.
    /// </summary>
    public NewDataStat _newStat;
    [NonSerialized]
    public int MaxHomeworkId;

    [NonSerialized]
    public bool ArCityEnable;

    private bool payNotification;
    /// <summary>
    /// Holds one id per GameType, indexed by (int)GameType and allocated in Start with one slot per
    /// enum name. This assumes the enum values run from 0 without gaps, and the array is null
    /// before Start runs.
    /// </summary>
    private string[] homeworkIds;
    /// <summary>
    /// The last sequence received. WriteStatCrt and WriteAutoHWStatCrt read it to attach the
    /// sequence and start_time; the multiplication request and each new sequence request reset it.
    /// </summary>
    private SequenceResponse currentSequenceResponse;
    /// <summary>
    /// Stored by RequestSorobanSequence so that GeneratedSequenceCallback can deliver a locally
    /// built sequence to the same caller.
    /// </summary>
    private Action<SequenceResponse> currentCallback;
    private bool autoHWPlaying;
    /// <summary>
    /// autoHWTimerCap is the full homework duration, autoHWTimerPart is the last reported segment,
    /// and autoHWSavedTime is the snapshot that RevertTimer restores.
    /// </summary>
    private float autoHWTimerCap;
    private int autoHWTimerPart;
    private float autoHWSavedTime;
    private int winStreak;
    /// <summary>
    /// A null value means the bundle URLs have not been fetched yet. ResetUser clears it, so the
    /// next game load requests them again.
    /// </summary>
    private Uri dedAssetUri;
    private uint dedAssetUriVersion;
    private Uri staticAssetUri;
    private uint staticAssetUriVersion;
    public bool LoadGamingScene;
    /// <summary>
    /// Set by FinishedLoadingBundles. Once true, LoadGame skips the bundle download.
    /// </summary>
    public bool bundlesLoaded;
    private string _login;
    /// <summary>
    /// Selects between the two server protocols throughout this class. Several requests return
    /// early, or answer locally, when it is true.
    /// </summary>
    public static bool IsNewApi;
    public static bool needProfileSelect;
    public string pswHash;
    public int digits;

    #endregion
    /// <summary>
    /// Initialize 
    /// </summary>
    void Awake()
    {
        // A second Session created by a reloaded scene destroys itself and only refreshes the UI
        // language, so the first instance keeps all session state.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            Singleton<UI.UIPanelManager>.I.ResetLanguage();
            return;
        }

        // Keeps the Session alive across scene loads, which LogOut, LoadAR and the game scene
        // changes rely on.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Setup static links and initial sequence request.
    /// </summary>
    void Start()
    {
        // Defaults to FrameRates[0] (30) and VSync on when no preference was saved.
        Application.targetFrameRate = SecurePlayerPrefs.GetInt(framePerSecond, FrameRates[0]);
        QualitySettings.vSyncCount = SecurePlayerPrefs.GetInt(verticalSync, 1);
        // In Unity, -1 is SleepTimeout.NeverSleep, which keeps the screen awake during play.
        Screen.sleepTimeout = -1;
        IsHomeworkSet = false;
        PlayingStopped();

        // Sized from the GameType names so that every game type has a slot before any homework is
        // loaded.
        homeworkIds = new string[Enum.GetNames(typeof(GameType)).Length];

        ShowHints = SecurePlayerPrefs.GetBool("showHints", true);

        // The system language becomes the default only if ParamLanguage defines the same numeric
        // value; otherwise English is used. A stored "language" pref overrides both.
        int langInt = (int) Application.systemLanguage;
        ParamLanguage defLang = ParamLanguage.en;
        if (Enum.IsDefined(typeof(ParamLanguage), langInt))
        {
            defLang = (ParamLanguage)langInt;
        }

        Language = (SystemLanguage)SecurePlayerPrefs.GetInt("language", (int)defLang);

        // The UI text is refreshed and the event manager bound to the current EventSystem before
        // Init logs out. This way the first panels already have their language, and clicks in
        // Update have a target.
        Singleton<UI.UIPanelManager>.I.ResetLanguage();
        eventManager.Init(UnityEngine.EventSystems.EventSystem.current);
        Init();
    }

    void Update()
    {
        // The countdown runs only while the timer is started and has not gone below zero. Once it
        // goes negative, the events stop.
        if (autoHWPlaying && AutoHWTimer >= 0)
        {
            AutoHWCountDown();
        }

        // A tap reaches the 3-D objects (Clickable) through the event manager.
        if (Input.GetMouseButtonDown(0))
            eventManager.OnClick(Input.mousePosition);
    }

    /// <summary>
    /// Maps the interface language to a regional site address for LaunchCYNOTIA. Any language not
    /// listed gets the same address as Ukrainian.
    /// </summary>
    public string GetUrlByLanguage(SystemLanguage sl)
    {
        switch (sl)
        {
            case SystemLanguage.Russian:
                return "https://ru.abacus-school.example/";

            case SystemLanguage.Ukrainian:
                return "https://ua.abacus-school.example/";

            case SystemLanguage.Belarusian:
                return "https://by.abacus-school.example/";

            case SystemLanguage.Polish:
                return "https://pl.abacus-school.example/";

            case SystemLanguage.Romanian:
                return "https://md.abacus-school.example/";

            case SystemLanguage.Italian:
                return "http://it.abacus-school.example/";

            case SystemLanguage.Estonian:
                return "http://ee.abacus-school.example/";

            default:
                return "https://ua.abacus-school.example/";
        }
    }

    // загрузка сообщения в конце карьеры
    public void LoadMessage(Action<string> callback)
    {
        // The coroutine always calls back with a string, either the server text or a localized "no
        // push message" text.
        StartCoroutine(LoadMessageCrt(callback));
    }

    #region Timer homework run/pause

    /// <summary>
    /// Start the timer
    /// </summary>
    public void StartTimer()
    {
        // Does nothing unless homework is set. Otherwise it starts the countdown and snapshots the
        // current time, so RevertTimer can undo what elapses afterwards.
        if (!IsHomeworkSet)
        {
            return;
        }

        autoHWPlaying = true;
        autoHWSavedTime = AutoHWTimer;
    }

    /// <summary>
    /// Restore time to its previous save state
    /// </summary>
    public void RevertTimer()
    {
        // Restores the value saved by the last StartTimer without changing whether the timer is
        // running.
        AutoHWTimer = autoHWSavedTime;
    }

    /// <summary>
    /// Pause the timer
    /// </summary>
    public void PauseTimer()
    {
        autoHWPlaying = false;
    }

    #endregion

    /// <summary>
    /// Returns the index of FrameRates that matches the current target rate. Index 0 is the
    /// fallback, so 30 and any unlisted rate both give 0; for example, 60 gives 1 and 45 gives 0.
    /// </summary>
    public int GetFrameRateId()
    {
        var ret = 0;
        for (int i = 1; i < FrameRates.Length; i++)
        {
            if (Application.targetFrameRate == FrameRates[i])
                ret = i;
        }

        return ret;
    }
    #region Methods that uses timer

    /// <summary>
    /// Subtracts the bonus from the remaining time and clamps the result at 0. For example, 10 s
    /// left with a bonus of 3 gives 7, and a bonus of 12 gives 0.
    /// </summary>
    public void UpdateTimerOnCorrectAnswer(float bonusTime)
    {
        AutoHWTimer -= bonusTime;
        if (AutoHWTimer < 0f)
            AutoHWTimer = 0f;
    }

    #endregion

    /// <summary>
    /// Set players preference for whether or not to show step-by-step hints
    /// </summary>
    /// <param name="showHints">new player preference</param>
    public void SetHintShow(bool showHints)
    {
        // The static ShowHints is updated first so readers see the change at once, then it is
        // persisted.
        ShowHints = showHints;
        SecurePlayerPrefs.SetBool("showHints", ShowHints);
        SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Set players preference for the desired FPS rate
    /// </summary>
    /// <param name="fps">new player preference</param>
    public void SetFPS(int fps)
    {
        // Applied immediately and saved under the same key Start reads on the next launch.
        Application.targetFrameRate = fps;
        SecurePlayerPrefs.SetInt(framePerSecond, fps);
        SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Set players preference for the Vsync Settings
    /// </summary>
    /// <param name="vsync">new player preference</param>
    public void SetVSync(bool vsync)
    {
        // Maps the flag to Unity's vSyncCount: 1 syncs every vertical blank and 0 turns sync off.
        int vsyncInt = vsync? 1 : 0;
        QualitySettings.vSyncCount = vsyncInt;
        SecurePlayerPrefs.SetInt(verticalSync, vsyncInt);
        SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Set players preference for the game text language
    /// </summary>
    /// <param name="language">new player preference</param>
    public void ChangeLanguage(SystemLanguage language)
    {
        // The order matters. The language is set and the texts reloaded before the helpers
        // refresh, and OnLanguageChange fires last so its listeners read the new strings.
        Language = language;
        AppManager.langObj.SetLanguage(AppManager.LANGUAGE_PATH, Language.ToString());
        SecurePlayerPrefs.SetInt("language", (int)Language);
        SecurePlayerPrefs.Save();

        // Only LocalizationHelper components under UIPrimeController are refreshed here. Text
        // elsewhere relies on OnLanguageChange.
        var locHelpers = UIPrimeController.I.GetComponentsInChildren<LocalizationHelper>();
        foreach (var helper in locHelpers)
        {
            helper.UpdateView();
        }
        
        OnLanguageChange?.Invoke();
    }

    /// <summary>
    /// Return the text string in the specific langauge
    /// </summary>
    public string GetLanguageString(string name)
    {
        return langObj.GetString(name);
    }
    public string GetCardLanguageString(int card_code, string name)
    {
        return langObj.GetCardString(card_code, name);
    }

    // static
    public static string GetString(string name)
    {
        // Returns the key itself when no Session exists yet, so early callers still get some text.
        if (Session.I != null)
        {
            return Session.I.GetLanguageString(name);
        }

        return name;
    }

    /// <summary>
    /// Save login for quick log in
    /// </summary>
    public void SaveLoginSettings(string login, string password)
    {
        // Stored under the "login" and "password" keys, which LoadLoginPassword reads back.
        SecurePlayerPrefs.SetString("login", login);
        SecurePlayerPrefs.SetString("password", password);
        SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Attempt to load saved login and password
    /// </summary>
    /// <returns>An stirng array with login and password at their respective indexes of the array if successful or null if not</returns>
    public string[] LoadLoginPassword()
    {
        string[] loginPassword = null;
        var login = SecurePlayerPrefs.GetString("login");
        var password = SecurePlayerPrefs.GetString("password");
        // Both values must be non-empty; otherwise the method returns null and no quick login is
        // offered.
        if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
        {
            loginPassword = new[] {login, password};
        }

        return loginPassword;
    }

    /// <summary>
    /// Requst a login if stored values exist in session
    /// </summary>
    /// <param name="login">User login</param>
    /// <param name="password">Secret password</param>
    /// <param name="callback">Callback on response recieved</param>
    public void RequestLogin(string login, string password, Action<AuthResponse> callback)
    {
        // The callback gets null when the server returned nothing. See LoginCrt for the other
        // cases.
        StartCoroutine(LoginCrt(login, password, callback));
    }

    /// <summary>
    /// save login state
    /// </summary>
    public void SetProfile(string userName, string email)
    {
        UserName = userName;
        CurrentEmail = email;
    }
    
    /// <summary>
    /// Check whether assets are downloaded then Initialize gameplay loading
    /// </summary>
    /// <param name="loadGameScene">Does the game scene need to be loaded</param>
    public void InitLoadingGamingScene(Api.Types.Profile profile, bool loadGameScene = true)
    {
        // Records whether the gaming scene should be entered, shows the loading panel, and then
        // either finishes at once or downloads the bundles first.
        LoadGamingScene = loadGameScene;
        UIPrimeController.GoLoadingPanel(true);
        LoadGame();
    }

    private void LoadGame()
    {
        // With bundles already loaded, the flow jumps straight to FinishedLoadingBundles;
        // otherwise it downloads them first.
        if (bundlesLoaded) LoadGameScene(); else LoadBundles();
    }

    void LoadGameScene()
    {
        FinishedLoadingBundles();
    }

    /// <summary>
    /// Check if game assets need to be downloaded.
    /// </summary>
    private void LoadBundles()
    {
        // The bundle URLs are requested only when none are cached. Later loads reuse the URIs and
        // versions from the last RequestBundlesUrl.
        if (dedAssetUri == null)
        {
            StartCoroutine(RequestBundlesUrl(RecievedDedAssetUrl));
        }
        else
        {
            RecievedDedAssetUrl();
        }
    }

    public void ResetAssetCache()
    {
        // Stops pending requests, then logs out with its own callback. That callback replaces
        // LogOut's default, so it calls ResetSession itself before clearing the asset cache.
        StopAllCoroutines();
        LogOut((asyncOp) =>
        { 
            ResetSession();
            assetLoader.ForceClearCache();
        }, true);
    }

    /// <summary>
    /// Unset current homework IDs.
    /// </summary>
    public void ClearHomeworkIds()
    {
        // Empties every game type's homework id, so later stat writes send an empty task_id, and
        // stops the timer.
        for (int i = 0; i < homeworkIds.Length; i++)
        {
            homeworkIds[i] = string.Empty;
        }

        IsHomeworkSet = false;

        PauseTimer();
    }

    /// <summary>
    /// Unset current auto homework and its timer
    /// </summary>
    public void ClearAutoHomework()
    {
        AutoHWTimer = 0.0f;
        autoHWTimerCap = 0f;
        // Resetting the part counter to the full count means the next countdown reports each
        // smaller segment again from the top.
        autoHWTimerPart = homeworkTotalParts;

        IsHomeworkSet = false;

        PauseTimer();
    }

    /// <summary>
    /// Set homework ID for specific game type
    /// </summary>
    /// <param name="gameType">Type of game</param>
    /// <param name="idStr">homework id (if manual homework) or sequence set id (if auto homework)</param>
    public void SetHomeworkId(GameType gameType, string idStr)
    {
        // The index comes from the enum value, so gameType must fall within the array sized in
        // Start.
        homeworkIds[(int)gameType] = idStr;
    }

    /// <summary>
    /// Request feedback submission to disired destination (ConfigEmailTo)
    /// </summary>
    /// <param name="email">user entered email to recieve info back</param>
    /// <param name="message">message to send</param>
    public void SendFeedback(string email, string message, Action<string> callback)
    {
        string emailTo = DEFAULT_FEEDBACK_EMAIL;
        // A signed-in user with a franchise email sends to that address; guests and users without
        // one send to the default recipient.
        if (!IsGuest && !contactFranchizeEmail.Equals(string.Empty))
        {
            emailTo = contactFranchizeEmail;
        }

        // The subject carries the user name. The result of the send is reported through callback.
        MailSender.AutoInstance.Send(email, UserName, emailTo,
            $"Soroban: {UserName}", message, callback);

        // Builds a feedback record with the platform, the email and a transliterated message.
        Feedback feedbackData = new Feedback();
        feedbackData.project = Application.platform.ToString();        
        feedbackData.user_name = email;
        // убираем кириллические символы
        feedbackData.message = message.GetTranslit();
    }

    public void RequestSchoolSettings(Action<SchoolSettingsResponse> callback)
    {
        // Under the new API this returns without calling callback, so callers that wait on it get
        // no response.
        if (IsNewApi)
            return;

        StartCoroutine(LoadSchoolSettingsCrt(callback));
    }

    /// <summary>
    /// Request a manual homework quiz - wrong
    /// </summary>
    /// <param name="callback">Callback called when response recieved</param>
    public void RequestManualHomework(Action<ManualHomeworkResponse> callback, GameType type)
    {
        StartCoroutine(LoadManualHomeworkCrt(callback, type));
    }

    /// <summary>
    /// Request an auto homework quiz - wrong
    /// </summary>
    /// <param name="callback">Callback called when response recieved</param>
    public void RequestAutoHomeworkMap(Action<AutoHomeworkMap, AutoHWMapAltResponse> callback)
    {
        StartCoroutine(LoadAutoHomeworkMapCrt(callback));
    }

    /// <summary>
    /// Opens brief on map to get pack of sequences for session
    /// </summary>
    /// <param name="setId">Id of pack of task sequences</param>
    /// <param name="briefIndex">Index of brief to use task sequences from</param>
    public void RequestAutoHomework(Action<AutoHomeworkResponse> callback, string setId, int briefIndex)
    {
        // The set id and brief index are kept so that WriteAutoHWStatCrt can report answers
        // against the same brief.
        currentSetId = setId;
        currentBriefIndex = briefIndex;
        StartCoroutine(LoadAutoHomeworkCrt(callback, setId, briefIndex));
    }

    /// <summary>
    /// Update the static max topic ids if the user has a school account.
    /// </summary>
    public void UpdateMaxTopicIds()
    {
        // Runs only in offline mode, and under the new API RequestSchoolSettings never answers, so
        // the limits stay unchanged.
        if (Singleton<FirebaseHelper>.I.mode == FirebaseConnectionMode.Offline)
        {
            // Обновляем настройки школы.
            RequestSchoolSettings(response =>
            {
                if (response != null)
                {
                   
                        // A failed parse still writes 0 through the out argument; for example, a
                        // topic of "x" sets both MaxHomeworkId and maxTopicId to 0.
                        int.TryParse(response.topic, out MaxHomeworkId);
                        int.TryParse(response.topic, out maxTopicId);
                        int.TryParse(response.digits, out digits);
                    
                }
                else
                {
                    // With no settings received, the limits fall back to 11 topics and 1 digit.
                    MaxHomeworkId = 11;
                    maxTopicId = 11;
                    digits = 1;
                }
            });

        }
    }

    /// <summary>
    /// Quit application.
    /// </summary>
    public void Quit()
    {
         Application.Quit();
    }

    /// <summary>
    /// Set appropriate player counter when player session ends. Disable bonus timer bar.
    /// </summary>
    public void PlayingStopped()
    {
        // Clears the busy flag that the sequence requests set.
        IsBusyPlaying = false;
    }

    /// <summary>
    /// The default callback is ResetSession with the given coroutine flag. A supplied callback
    /// replaces it entirely, so ResetSession then runs only if that callback calls it.
    /// </summary>
    public void LogOut(Action<AsyncOperation> logoutCallback = null, bool stopAllCoroutines = true)
    {
        Action<AsyncOperation> callback = ((operation) =>
        {
            ResetSession(operation, stopAllCoroutines);
        });
        if (logoutCallback != null)
        {
            callback = logoutCallback;
        }

        // Away from the "start" scene, the callback runs after that scene loads. On it, the
        // callback runs synchronously with null, before the two resets below.
        if (SceneManager.GetActiveScene().name != "start")
        {
            GameHelper.SceneLoad("start", callback);
        }
        else
        {
            callback(null);
        }

        LoadGamingScene = false;
        Api.HomeworkApi.currentHomework = null;
    }

    /// <summary>
    /// Loads the AR scene, "AR"
    /// </summary>
    public void LoadAR()
    {
        // When AR is not available, a localized popup is shown instead of loading the scene.
        if (IsARAvailable)
        {
            UIPrimeController.I.GoEmpty();
            GameHelper.SceneLoad("AR");
        }
        else
        {
            Singleton<PopupController>.I.Show(AppManager.GetLangString("game_unavailable"));
        }
    }

    /// <summary>
    /// Loads the School scene, "SorobanSchool"
    /// </summary>
    public void LoadSchool(School.Mode mode = School.Mode.Default)
    {
        // The School scene load finishes in OnSchoolLoaded, which refreshes texts and opens the
        // school panel.
        GameHelper.SceneLoad("SorobanSchool", OnSchoolLoaded);
    }
    
    private void OnSchoolLoaded(AsyncOperation param = null)
    {
        AppManager.ResetTextLanguage();
        UIPrimeController.I.GoSchool();
    }

    /// <summary>
    /// After main scene (GameSelection) has loaded, toggle the correct UI for access permissions.
    /// </summary>
    public void OnMainSceneLoaded()
    {
        // The avatar and texts are refreshed before choosing the start screen.
        Singleton<SocialManager>.I.UpdateAvatar();
        AppManager.ResetTextLanguage();
        
        // The homework screen needs all three: the default role, available settings and a
        // non-guest token. Anyone else lands on the standard games.
        if (RoleId.Equals(DEFAULT_ROLE_ID) && SettingsAvailable && !IsGuest)
        {
            CheckARAvailability();
            Singleton<GameSelection>.I.GoHomework(true);
        }
        else
        {
            Singleton<GameSelection>.I.GoStandardGames();
        }
    }



    /// <summary>
    /// Requets Soroban server for a new sequence specific to game type.
    /// </summary>
    /// <param name="themeIds">Specified topic data</param>
    /// <param name="gameType">Game type to collate with required sequence length<</param>
    /// <param name="callback">Callback when we've recived and parsed the response</param>
    public void RequestSorobanSequence(int[] themeIds, GameType gameType, int length, Capacity capacity, string optypeStr, string opnumStr, bool random, Action<SequenceResponse> callback, int[] topic = null)
    {
        // Marks the player busy and remembers the callback before the request goes out.
        IsBusyPlaying = true;
      
        currentCallback = callback;

        // With null themeIds, the raw topic array is sent as is; otherwise the ids become a 0/1
        // array of length TOPIC_SIZE for this game type through GetTopic.
        SequenceRequest sequenceReq = new SequenceRequest()
        {
            topic = themeIds == null? new Topic { data = topic } : GetTopic(themeIds, SorobanUtility.TOPIC_SIZE[(int)gameType]),
            digits = (int)capacity,
            count = length,
            type = gameType,
            optype = optypeStr,
            opnum = opnumStr,
            random = random,
        };

        
        StartCoroutine(GetGameSequenceCrt(sequenceReq, callback));
    }

    public void RequestSorobanSequenceInternal(int[] themeIds, int length, Capacity capacity, string optypeStr, string opnumStr, bool random, Action<SequenceResponse> callback)
    {


    }

    /// <summary>
    /// Requets a multiplication sequence from the server
    /// </summary>
    /// <param name="factors">Themes</param>
    /// <param name="digits">Themes digits</param>
    /// <param name="callback">Callback through which to return server response values to caller</param>
    public void RequestMultiplicationSequense(int[] factors, int digits, Action<SequenceMultiplyResponse> callback)
    {
        IsBusyPlaying = true;
        
        StartCoroutine(GetMultiplicationSequenceCrt(factors, digits, callback));
    }

    /// <summary>
    /// The streak feeds IsWinStreakBonus.
    /// </summary>
    public void IncrementWinStreak()
    {
        winStreak++;
    }

    public void ResetWinStreak()
    {
        winStreak = 0;
    }

    /// <summary>
    /// The result is 1 when the input matches the expected answer, and the streak is updated from
    /// it; task_id is this game type's current homework id.
    /// </summary>
    public void RequestWriteResult(Action<bool> callback, int[] themeIds, GameType gameType, float speed, int calculate, int capacity, int correctAnswer, int inputAnswer, bool oneString, string optype, string opnum, int actions)
    {
        Debug.Log("Решил задание правильно");
        
        var result = correctAnswer == inputAnswer;
        if (result)
        {
            IncrementWinStreak();
        }
        else
        {
            ResetWinStreak();
        }

        // Builds the same 0/1 topic layout as the sequence request, so the statistics match the
        // requested topics.
        Topic theme = GetTopic(themeIds, SorobanUtility.TOPIC_SIZE[(int)gameType]);

        StatisticsRequest statReq = new StatisticsRequest()
        {
            token = Token,
            theme = theme,
            gameType = gameType,
            speed = speed,
            calculate = calculate,
            digits = capacity,
            result = result ? 1 : 0,
            oneString = oneString,
            task_id = homeworkIds[(int)gameType],
            optype = optype,
            opnum = opnum,
            correctAnswer = correctAnswer,
            inputAnswer = inputAnswer,
            actions = actions,
        }; 


        // запись статистики в новый api 
        if (IsNewApi)
        {
            // The new API has no statistics write here: the callback reports success after a
            // one-second delay.
            this.Invoke(() => callback?.Invoke(true), 1.0f);
        }  
        else
        {
            // запись статистики в старый api
            StartCoroutine(WriteStatCrt(callback, statReq));
        }
    }

    public void RequestWriteMultResult(ICallback callback, float time, int factor, int digits, float showTime)
    {
        // Every multiplication result counts toward the streak, with no correctness check.
        IncrementWinStreak();

        MultStatisticsRequest statReq = new MultStatisticsRequest()
        {
            token = Token,
            time = time,
            show_time = showTime,
            factor = factor,
            digits = digits,
            task_id = homeworkIds[(int) GameType.Multiply],
        };

        // запись статистики в новый api 
        if (IsNewApi)
        {
            // Under the new API, success is reported after one second without sending anything.
            this.Invoke(() => callback?.Notify(true, CallbackAction.DataSave), 1.0f);
        }   
        else
        {
            // запись статистики в старый api
            StartCoroutine(WriteMultStatCrt(callback, statReq));
        }
        
    }

    public void RequestWriteAutoHWResult(GameType gameType, ICallback callback, int correctAnswer,  int inputAnswer,
        int time = 0, int factor = 0)
    {
        // The local statistics are updated and saved before the server write, so they count the
        // answer even if the request fails.
        _newStat.IncrementResult(correctAnswer == inputAnswer);
        _newStat._saveData.SaveInfo();
        _newStat.SaveKeys();
        Debug.Log("Решил дз");
        StartCoroutine(WriteAutoHWStatCrt(gameType, callback, correctAnswer, inputAnswer, time, factor));
    }

    /// <summary>
    /// Updates the streak from correctness, then reports through a coroutine that makes no request.
    /// </summary>
    public void RequestWriteOlympicSingleResult(ICallback callback, bool isCorrectAnswer)
    {
        if (isCorrectAnswer)
        {
            IncrementWinStreak();
        }
        else
        {
            ResetWinStreak();
        }

        StartCoroutine(WriteOlympicSingleResult(callback, isCorrectAnswer));
    }

    public void RequestWriteOlympicTotalResult(Action callback, int levelId, int correctAnswers, float playTime)
    {
        StartCoroutine(WriteOlympicTotalResult(callback, levelId, correctAnswers, playTime));
    }

    /// <summary>
    /// Requests a statistics report from appropriate server based on role.
    /// </summary>
    /// <param name="gameType">Type of game selected</param>
    /// <param name="callback">Callback with recieved statistics.</param>
    public void RequestStatistics(GameType gameType, Action<StatResponse> callback)
    {
        // Guess Number statistics come from the local database with the argument 7, not from the
        // server.
        if (gameType == GameType.GuessNumber)
        {
            StatResponse statResponse = Singleton<DBManager>.I.GetGuessNumberScores(7);
            callback.Invoke(statResponse);
            return;
        }
        
        // Only the old API requests server statistics; under the new API the callback immediately
        // gets null.
        if (IsOldApi)
        {
            StartCoroutine(GetStatCrt(gameType, callback));
        }
        else
        {
            callback(null);
        }
    }

    // запрос статистики по олимпиаде в новом API
    public void RequestOlympicStat(Action<OlympicStatisticsRequest> callback, int levelId)
    {
        // Under the new API this returns without calling callback, so CheckOlympicLeader shows no
        // popup there.
        if (IsNewApi)
            return;

        StartCoroutine(GetOlympicStatCrt(callback,levelId));
    }

    public void RequestCurrentCard(Action<CardResponse> callback)
    {
        StartCoroutine(GetCurrentCard(callback));
    }

    public void RequestAllCards(Action<CardResponse[]> callback)
    {
        StartCoroutine(GetAllCards(callback));
    }

    public void RequestAllCardsStudent(Action<CardResponse[]> callback)
    {
        StartCoroutine(GetAllCardsStudent(callback));
    }

    public void RequestCardInfo(CardResponse card, Action<CardResponse> callback)
    {
        StartCoroutine(GetCardInfo(card, callback));
    }

    public void RequestAccessAr(Action<bool> callback)
    {
        StartCoroutine(GetAccessAr(callback));
    }
    
    public void RequestAccessCYNOTIA(Action<Api.Types.AccessStatus> callback)
    {
        StartCoroutine(GetAccessCYNOTIA(callback));
    }

    public void RequestProfileSelect(string token, Action<ProfileSelectResponce> callback)
    {
        // The guest token skips the server and answers synchronously with the guest token.
        if (token == DEFAULT_TOKEN)
        {
            callback?.Invoke(new ProfileSelectResponce { token = DEFAULT_TOKEN});
        }
        else
        {
            StartCoroutine(ProfileSelect(token, callback));
        }
    }

    public void RequestTexture(string iconUrl, Action<Texture2D> callback)
    {
        StartCoroutine(GetTexture(iconUrl, callback));
    }

    public void RequestSprite(string iconUrl, int size, Action<Sprite> callback)
    {
        StartCoroutine(GetSprite(iconUrl, size, callback));
    }

    public void RequestSprite(string iconUrl, int size, Action<CardResponse, Sprite> callback,
        CardResponse cardResponse = null)
    {
        StartCoroutine(GetSprite(iconUrl, size, callback, cardResponse));
    }

    public void RequestAssetBundle(CardResponse card, Action<AssetBundle> callback)
    {
        // Joins ApiHelper.universalUrl with the card's bundle path after stripping its leading
        // slashes, using the card version for caching.
        RequestAssetBundle(ApiHelper.universalUrl + card.Bundle.TrimStart('/'), card.version, callback);
    }
    public void RequestAssetBundle(string url, int version, Action<AssetBundle> callback)
    {
        StartCoroutine(GetAssetBundle(url, version, callback));
    }

    public void CheckARAvailability()
    {
        // Guests are skipped. For anyone else, both callbacks run directly without a request, so
        // ArCityEnable becomes true and arAvailable ends as true.
        if (IsGuest) return;
       
        AccessArCallback(true);
        AllCardsCallback(null);
    }

    private void AccessArCallback(bool hasAccess)
    {
        ArCityEnable = hasAccess;
    }

    private void AllCardsCallback(CardResponse[] cards)
    {
        arAvailable = cards != null && cards.Length != 0;
        arAvailable = true;
    }

    /// <summary>
    /// Rebuilds the clip-length table from the built-in clips or the "Ded" bundle. Without default
    /// bundles, the Bundles dictionary must hold that key, and duplicate clip names make Add throw.
    /// </summary>
    private void LoadSorobanAnimationLengths()
    {
        if (AnimationLengths == null)
            AnimationLengths = new Dictionary<string, float>();
        AnimationLengths.Clear();

        var clips = assetLoader.useDefaultBundles  ? assetLoader.animationClips : assetLoader.Bundles["Ded"].LoadAllAssets<AnimationClip>();
        for (int i = 0; i < clips.Length; i++)
        {
            // Idle is skipped.
            if (clips[i].name.Equals("Idle"))
                continue;
            AnimationLengths.Add(clips[i].name, clips[i].length);              
        }
    }

    /// <summary>
    /// Stops requests when asked, restores normal time scale and resets the user to guest before
    /// choosing the greeting or user-type panel, and finally hides the timer panel.
    /// </summary>
    private void ResetSession(AsyncOperation param = null, bool stopAllCoroutines = true)
    {
        if (stopAllCoroutines)
        {
            StopAllCoroutines();
        }
        Time.timeScale = 1.0f;
        ResetUser();

        if (freshStart)
        {
            UIPrimeController.I.GoGreetings();
            
        }
        else
        {
            UIPrimeController.I.GoUserTypePanel();
        }

        freshStart = false;

        UIPrimeController.I.GoTimerPanel(false);
    }

    

    /// <summary>
    /// A null profile produces guest credentials: the guest token, a localized guest name, the
    /// default role and status 7. Otherwise the profile fields are copied, with a null franchise
    /// email turned into an empty string.
    /// </summary>
    public void SetUserCredentials(Api.Types.Profile profile)
    {
        AuthUser authUser;
        if (profile == null)
        {
            authUser = new AuthUser
            {
                token = Session.DEFAULT_TOKEN,
                name = AppManager.langObj.GetString("GuestButtonText"),
                hw_type = string.Empty,
                notification = 0,
                franch_email = string.Empty,
                role_id = Session.DEFAULT_ROLE_ID,
                status = 7,
            };
            
        }
        else
        {
            authUser = new AuthUser
            {
                name = profile.name,
                role = profile.role,
                role_id = profile.role_id,
                id = profile.id,                
                token = profile.token,
                status = profile.status,
                hw_type = profile.hw_type,
                franch_email = profile.franch_email ?? string.Empty,
                
            };
        }
        
        SetUserCredentials(authUser);
    }

    /// <summary>
    /// With profile selection required, the guest token finishes at once, and other users first go
    /// through ProfileSelection (new API) or RequestProfileSelect (old API). Without it, the
    /// credentials are applied directly. The reset flag passes through to ProfileSelectCallback.
    /// </summary>
    public void SetUserCredentials(AuthUser user, bool reset = false)
    {
        if (needProfileSelect)
        {
            if (user.token == DEFAULT_TOKEN)
            {
                ProfileSelectCallback(user, new Api.Types.Profile(), reset);
                return;
            }
            
            CurrentUserId = user.id;
            if (IsNewApi)
            {
                AuthApi.ProfileSelection(user.id, ApiHelper.transactionKey,
                    result =>
                    {
                        ProfileSelectCallback(user, result, reset);
                    });
                
            }
            else
            {
                // The old API returns a replacement token, which is written into user before the
                // credentials are applied.
                RequestProfileSelect(user.token,
                    result =>
                    {
                        user.token = result.token;
                        ProfileSelectCallback(user, null, reset);
                    });
            }
        }
        else
        {
            ProfileSelectCallback(user, new Api.Types.Profile{token = user.token}, reset);
        }
    }

    public int CurrentUserId { get; set; }

    /// <summary>
    /// Credentials are accepted when the user has the guest token, the API is old, or
    /// ApiHelper.token is already set. Otherwise the session logs out with an empty callback, so
    /// ResetSession does not run.
    /// </summary>
    private void ProfileSelectCallback( AuthUser user, Api.Types.Profile result, bool reset)
    {
        var isGuestToken = user.token != null && user.token.Equals(Session.DEFAULT_TOKEN);
        if ((!string.IsNullOrEmpty(ApiHelper.token) || IsOldApi) || isGuestToken)
        {
            if (isGuestToken)
            {
                Token = user.token;
            }
            else if (IsNewApi)
            {
                // The new API takes its token from ApiHelper.token and also copies it into the
                // transaction key, instead of using user.token.
                ApiHelper.transactionKey = Token = ApiHelper.token;
            }
            else
            {
                Token = user.token;
            }
            
            UserName = user.name;
            contactFranchizeEmail = user.franch_email;
            if (IsNewApi)
            {
                RoleId = user.role_id;
            }
            else
            {
                // For the old API, the role string "student" maps to the default role id and
                // everything else maps to 0.
                RoleId = user.role.Equals(OLD_DEFAULT_ROLE) ? DEFAULT_ROLE_ID : 0;
            }

            status = user.status;

            // A notification value of 1 makes OnGameSceneLoaded show the payment popup.
            payNotification = user.notification == 1;
            
            // For the old API, hw_type is trimmed and lowercased: "manual" and "auto" select those
            // types, and any other value gives None.
            if (IsOldApi)
            {
                HomeworkType = HomeworkType.None;
                string hwType = user.hw_type.Trim().ToLower();
                if (hwType.Equals("manual"))
                    HomeworkType = HomeworkType.Manual;
                if (hwType.Equals("auto"))
                    HomeworkType = HomeworkType.Auto;
            }
            
            OnPermissionsChange?.Invoke(!IsGuest);
            // A reset (from ResetUser) applies the credentials without opening the start menu.
            if (reset)
                return;
            UIPanelManager.I.Show<StartMenu>();
            StartMenu.isCheck = false;
        }
        else
        {
            LogOut((asyncOp) => { });
        }
    }

    /// <summary>
    /// Clears the stored email and password, homework state, cached bundle URL and topic limits,
    /// then applies guest credentials. The next game load therefore fetches bundle URLs again and
    /// uses default limits.
    /// </summary>
    private void ResetUser()
    {
        CurrentEmail = "";
        CurrentPassword = "";
        
        ClearHomeworkIds();
        ClearAutoHomework();
        dedAssetUri = null;

        maxTopicId = 2;
        MaxHomeworkId = 2;
        maxCapacity = 1;
        Singleton<AppManager>.I.timerEnd = false;

        // Guest credentials (status 7, as the guest defaults), applied without showing the start menu.
        SetUserCredentials(new AuthUser { token = DEFAULT_TOKEN, status = 7 }, true);
    }

    /// <summary>
    /// Following bundle url request, check whether url is valid and load bundles.
    /// </summary>
    private void RecievedDedAssetUrl()
    {
        // The loading panel is shown again here because this can be reached as a coroutine
        // callback after the panel state changed.
        if (LoadGamingScene)
        {
            UIPrimeController.GoLoadingPanel(true);
        }

        if (assetLoader != null)
        {
            // The two URIs and versions are passed in the same order. Either URI is null when its
            // request returned nothing.
            assetLoader.InitLoad(FinishedLoadingBundles, new []{dedAssetUri, staticAssetUri}, new uint[]{dedAssetUriVersion, staticAssetUriVersion});
        }
       
    }

    /// <summary>
    /// Determine that we are allowed to load the appropriate game level
    /// </summary>
    void FinishedLoadingBundles()
    {
        // With no world level chosen, the Soroban scene loads and the clip lengths come from the
        // teacher's bundle.
        bundlesLoaded = true;
        // No world level chosen: the school app's main scene (GameSelection), with the teacher's clips.
        if (FirebaseHelper.I.currentLevelConfig == null)
        {
            GameHelper.SceneLoad("Soroban", OnGameSceneLoaded);
            LoadSorobanAnimationLengths();
            return;
        }

        // With a level chosen, the scene is picked from the level data by whether its history was
        // skipped. The level config's own scene names then override that choice.
        Levels.LevelConfig levelConf = FirebaseHelper.I.currentLevelConfig;
        Game.GameLevel generalLevelConf = Singleton<AppManager>.I.LevelsData.levels[levelConf.index];
        bool skipHistory = Saves.SaveManager.currentSave.GetLevel(levelConf.index).skipHistory;
        
        string scene = skipHistory? generalLevelConf.scene : generalLevelConf.historyScene;
        
        if (levelConf != null)
        {
            if (skipHistory)
            {
                scene = levelConf.scene;
            }
            else
            {
                // The history path records how many history steps to play and which scene follows
                // them.
                scene = levelConf.history_scene;
                HistoryManager.historyCount = levelConf.historyCount;
                HistoryManager.sceneName = levelConf.scene;
            }

            // An empty history scene falls back to the level's main scene.
            if (string.IsNullOrEmpty(scene))
                scene = levelConf.scene;
        }
        
        // The loading panel is hidden once the scene load completes.
        GameHelper.SceneLoad(scene, operation =>
        {
            UIPrimeController.GoLoadingPanel(false);
        });

        // Without a pending gaming-scene request, the clip lengths are not prepared.
        if (!LoadGamingScene)
            return;

        // Read as (bundles exist and are non-empty) or default bundles are used, because && binds
        // tighter than ||.
        if (assetLoader.Bundles != null && assetLoader.Bundles.Any() || assetLoader.useDefaultBundles)
        {
            UIPrimeController.GoLoadingPanel(false);
            LoadSorobanAnimationLengths();
        }
    }

    private void OnGameSceneLoaded(AsyncOperation param = null)
    {
        // The payment reminder uses a 1800-second popup duration before the usual main-scene
        // setup.
        if (payNotification)
        {
            Singleton<PopupController>.I.Show(AppManager.GetLangString("pay_notification_text"), 1800.0f, PopupType.Classic);
        }
        
        OnMainSceneLoaded();
    }

    /// <summary>
    /// Transform int[] selected indices into string Topic array to send with server query
    /// </summary>
    /// <param name="themeIds">list of int indices that are to be "activated"</param>
    /// <param name="size">Total length retquired to be sent to api</param>
    /// <returns>Topic binary array</returns>
    private Topic GetTopic(int[] themeIds, int size)
    {
        // Builds a 0/1 array of the given size with a 1 at each listed index. For example,
        // themeIds {0, 3} with size 5 gives [1,0,0,1,0]. Ids outside 0..size-1 are ignored, and
        // duplicates have no extra effect.
        Topic theme = new Topic() {data = new int[size]};
        for (int i = 0; i < theme.data.Length; i++)
        {
            for (int j = 0; j < themeIds.Length; j++)
            {
                if (i == themeIds[j])
                {
                    theme.data[i] = 1;
                    break;
                }
            }
        }

        return theme;
    }

    /// <summary>
    /// Init gameplay events like log-out, get ip, and setting default screen.
    /// </summary>
    private void Init()
    {
        // The IP lookup runs in parallel. LogOut with false keeps that coroutine alive while the
        // session resets to the start scene.
        StartCoroutine(SorobanUtility.GetIP(ip => { myIP = ip; }));
        LogOut(null, false);
    }

    /// <summary>
    /// Decrement timer to end session
    /// </summary>
    void AutoHWCountDown()
    {
        // Example: with a duration of 600, 10 parts and 545 s left, the part is ceil(9.08) = 10.
        // At 539.9 s it becomes ceil(8.998) = 9, which is lower, so the event fires with 9.
        AutoHWTimer -= Time.deltaTime;
        var timerPart = Mathf.CeilToInt((AutoHWTimer / autoHWTimerCap) * homeworkTotalParts);
        if (timerPart < autoHWTimerPart)
        {
            autoHWTimerPart = timerPart;
            OnHomeworkTimerPartUpdated?.Invoke(autoHWTimerPart);
        }
    }
    IEnumerator LoadMessageCrt(Action<string> callback)
    {
        string url = SERVER_URL + PUSH_MESSAGE_URL;
        WWWForm form = new WWWForm();
        form.AddField("token", Token);

        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, (s) => responseStr = s.Trim(), service: true));

        // The body is trimmed before parsing. A null result or empty text falls back to the
        // localized "no push message" string.
        PushMessage message = JsonUtility.FromJson<PushMessage>(responseStr);
        string msgState = AppManager.GetLangString("no_push_message");
        if (message != null && !string.IsNullOrEmpty(message.text))
        {
            msgState = message.text;
        }

        callback(msgState);
    }

    /// <summary>
    /// Log in to the app service and recieve player authentication
    /// </summary>
    /// <param name="login">user email</param>
    /// <param name="password">user secret password</param>
    /// <param name="callback">callback to sead response to calling object</param>
    /// <returns>Callback Response</returns>
    IEnumerator LoginCrt(string login, string password, Action<AuthResponse> callback)
    {
        // The password is Base64-encoded, the same transform as GetBase64String. This is an
        // encoding, and the original text can be recovered from it.
        string base64Password = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));

        WWWForm form = new WWWForm();
        form.AddField("log", login);
        form.AddField("pwd", base64Password);

        form.AddField("app_version", "2.0.0");
        form.AddField("ip", myIP);
        form.AddField("device", SystemInfo.deviceModel);

        string url = SERVER_URL + AUTH_URL;
        string respStr = "";
        // The device's IP (possibly still empty), model and an app version field go along with the
        // credentials.
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => respStr = s,  service: true));

        // запрашивает обновлённую версию приложения.
        AuthResponse response;
        // An empty body gives null, "{}" gives an empty response, and a body containing
        // "old_app_version" gives a single user whose token is that marker. Only a normal body is
        // parsed, and only then is the email recorded.
        if(respStr.Equals(string.Empty))
        {
            response = null;
        } 
        else if (respStr.Equals("{}"))
        {
            response = new AuthResponse();
        }
        else if (respStr.Contains("old_app_version"))
        {
            response = new AuthResponse();
            response.data = new AuthUser[1];
            response.data[0] = new AuthUser();
            response.data[0].token = "old_app_version";
        }
        else
        {
            CurrentEmail = login;
            response = JsonUtility.FromJson<AuthResponse>(respStr);
        }

        callback.Invoke(response);
    }


    /// <summary>
    /// Uses the same UTF-8 Base64 encoding as LoginCrt.
    /// </summary>
    public static string GetBase64String(string password)
    {
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
    }

    /// <summary>
    /// Make request to auth service a url with bundled assets for player.
    /// </summary>
    /// <param name="callback">callback to announce return of response to caller.</param>
    /// <returns>Callback Response</returns>
    IEnumerator RequestBundlesUrl(Action callback)
    {
        // The platform field is always 0, and the token is added only for signed-in users. The
        // same form is posted to both bundle endpoints one after the other.
        int platform = 0;
        WWWForm form = new WWWForm();
        form.AddField("platform", platform);
        if (!IsGuest)
        {
            form.AddField("token", Token);
        }

        string dedUrl = ApiHelper.serverUrl + DED_ASSET_BUNDLE_URL;
        string staticUrl = ApiHelper.serverUrl + STATIC_ASSET_BUNDLE_URL;

        AssetBundleUrlResponse dedAssetRawResp = null;
        AssetBundleUrlResponse staticAssetRawResp = null;
        yield return StartCoroutine(ApiHelper.SendRequestType(dedUrl, form, (AssetBundleUrlResponse s) => dedAssetRawResp = s, "results", service: true));
        yield return StartCoroutine(ApiHelper.SendRequestType(staticUrl, form, (AssetBundleUrlResponse s) => staticAssetRawResp = s, "results", service: true));

        // A missing response leaves its URI null and version 0. A malformed url string makes new
        // Uri throw UriFormatException before the callback.
        Uri dedUri = null;
        uint dedVerReq = 0;
        if (dedAssetRawResp != null)
        {
            dedUri = new Uri(dedAssetRawResp.url);
            dedVerReq = dedAssetRawResp.version;
        }

        dedAssetUri = dedUri;
        dedAssetUriVersion = dedVerReq;

        Uri staticUri = null;
        uint staticVerReq = 0;
        if (staticAssetRawResp != null)
        {
            staticUri = new Uri(staticAssetRawResp.url);
            staticVerReq = staticAssetRawResp.version;
        }

        staticAssetUri = staticUri;
        staticAssetUriVersion = staticVerReq;

        // The callback runs after both requests, whether or not they returned data.
        callback();
    }

    /// <summary>
    /// Make request to sequence getter servie
    /// </summary>
    /// <param name="rawData">Request Data</param>
    /// <param name="callback">callback to announce return of response to caller.</param>
    /// <returns>Callback Response</returns>
    IEnumerator GetGameSequenceCrt(SequenceRequest sequenceReq, Action<SequenceResponse> callback)
    {

        // формирование запроса на полуучение итоговой последовательности с сервера
        WWWForm form = new WWWForm();

        // The topic travels as a JSON string inside a form field, and random is sent as 1 or 0.
        string topicData = JsonUtility.ToJson(sequenceReq.topic);
        form.AddField("topic", topicData);
        form.AddField("digits", sequenceReq.digits);
        form.AddField("count", sequenceReq.count);
        form.AddField("type", (int)sequenceReq.type);
        form.AddField("optype", sequenceReq.optype);
        form.AddField("opnum", sequenceReq.opnum);
        form.AddField("random", sequenceReq.random ? 1 : 0);
    

        Debug.Log(topicData);
        //получение url для конкретного типа игры
        string url = SERVER_URL;
        // Plus and Minus use one endpoint; every other type uses the other.
        if(sequenceReq.type == GameType.Plus || sequenceReq.type == GameType.Minus)
        {
            url += SEQUENCE_P_M_REQUEST_URL;
        } else
        {
            url += SEQUENCE_PM_REQUEST_URL;
        }


        string responseText = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseText = s, service: true));

        // The shared response is cleared first, so a failed or "{}" reply leaves it null for the
        // later statistics writes.
        currentSequenceResponse = null;
        if (!responseText.Equals(string.Empty) && !responseText.Equals("{}"))
        {
            currentSequenceResponse = JsonUtility.FromJson<SequenceResponse>(responseText);
        }
        
        callback(currentSequenceResponse);
        // The sequence sum is computed only in the Windows editor, for the debug log.
        string sequenceSum = Application.platform == RuntimePlatform.WindowsEditor? currentSequenceResponse?.sequence.ParseSequenceStr().Sum().ToString() : "";

        Debug.Log(responseText + " : " + sequenceSum);
    }

    /// <summary>
    /// Wraps a locally produced int sequence as a response and delivers it to the callback stored
    /// by RequestSorobanSequence. Its start_time is unset, so the statistics writes leave out the
    /// sequence fields.
    /// </summary>
    void GeneratedSequenceCallback(int[] sequence)
    {
        
        string[] strSequence = new string[sequence.Length];
        currentSequenceResponse = new SequenceResponse();
        var str = string.Empty;
        for (int i = 0; i < sequence.Length; i++)
        {
            string val = sequence[i].ToString();
            strSequence[i] = val;
            str += val + " ";
        }
        Debug.Log(str);
        currentSequenceResponse.sequence = strSequence;
        currentCallback(currentSequenceResponse);
    }

    IEnumerator GetMultiplicationSequenceCrt(int[] factors, int digits, Action<SequenceMultiplyResponse> callback)
    {
        // The factors are wrapped in a Topic so they serialize with the same JSON shape as a
        // topic.
        Topic request = new Topic() { data = factors };

        WWWForm form = new WWWForm();
        form.AddField("factors", JsonUtility.ToJson(request));
        form.AddField("digits", digits);

        string url = SERVER_URL + SEQUENCE_MULT_REQUEST_URL;
        string respStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => respStr = s, service: true));

        // Clearing the shared sequence stops a later statistics write from attaching the previous
        // addition sequence or using its length as the action count.
        currentSequenceResponse = null;
        SequenceMultiplyResponse response = null;

        // форматирование ответа с сервера в объект
        if (!respStr.Equals(string.Empty))
        {
            response = JsonUtility.FromJson<SequenceMultiplyResponse>(respStr);
        }

        callback(response);
    }

    /// <summary>
    /// Make a request to service to check if player can access the olympic
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckOlypicAvailability()
    {
        WWWForm form = new WWWForm();

        form.AddField("token", Token);

        string url = SERVER_URL + OLYMPIC_AVAILABILITY;
        string respStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => respStr = s, service: true));

        bool result;
        int val;
        // Reads the "status" field as an integer, and the olympiad is enabled only when it parses
        // to exactly 1.
        result = int.TryParse((string)SimpleJSON.JSON.Parse(respStr)["status"], out val);

        olympicAvailable = result && val == 1;
    }

    IEnumerator LoadSchoolSettingsCrt(Action<SchoolSettingsResponse> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Token);

        string url = SERVER_URL + SCHOOL_SETTINGS;
        string respStr = "";
        // The body is trimmed and lowercased before parsing. An empty or "{}" reply gives a null
        // response.
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => respStr = s.Trim().ToLower(), service: true));

        SchoolSettingsResponse response = null;
        if (!respStr.Equals(string.Empty) && !respStr.Equals("{}"))
            response = JsonUtility.FromJson<SchoolSettingsResponse>(respStr);

        callback?.Invoke(response);
    }

    void OnSettingsLoaded(SchoolSettingsResponse schoolLimit)
    {
        if (schoolLimit != null)
        {
         
                // Each failed parse writes 0 into its field.
                int.TryParse(schoolLimit.topic, out maxTopicId);
                int.TryParse(schoolLimit.digits, out maxCapacity);
                int.TryParse(schoolLimit.topic, out MaxHomeworkId);

            // Six specific topic ids are remapped to other ids; every other value is kept.
            switch (maxTopicId)
            {
                case 54:
                    maxTopicId = 62;
                    break;
                case 55:
                    maxTopicId = 61;
                    break;
                case 59:
                    maxTopicId = 60;
                    break;
                case 60:
                    maxTopicId = 59;
                    break;
                case 61:
                    maxTopicId = 54;
                    break;
                case 62:
                    maxTopicId = 55;
                    break;
            }


            // The standard games view is refreshed if it exists, and the olympiad leader check
            // runs only for non-guests.
            Singleton<GameSelection>.I?.ToggleStandard();
            if (Token.Equals(DEFAULT_TOKEN))
                return;
            CheckOlympicLeader();
        }
    }

    void CheckOlympicLeader()
    {
        if (!olympicAvailable)
        {
            return;
        }

        // The olympiad type id depends on maxTopicId and selects both the message key and the
        // level label.
        var typeId = GameHelper.CalculateOlympicId(maxTopicId);
        
        string msgKey = "olympic_champion_notification";
        // The message reports on the previous day, formatted as year-month-day.
        DateTime olympicDate = DateTime.Now.AddDays(-1);
        string olympicDateStr = olympicDate.ToString("yyyy-MM-dd");
        string typeStr = string.Empty;
        // Type 0 uses the graduate message with no label. A type id outside 0–5 keeps the default
        // message with an empty label.
        switch (typeId)
        {
            case 0:
                msgKey = "graduate_olympic_champion_notification";
                typeStr = string.Empty;
                break;
            case 1:
                typeStr = AppManager.GetLangString("topicLevel1");
                break;
            case 2:
                typeStr = AppManager.GetLangString("topicLevel2");
                break;
            case 3:
                typeStr = AppManager.GetLangString("topicLevel3");
                break;
            case 4:
                typeStr = AppManager.GetLangString("topicLevel4");
                break;
            case 5:
                typeStr = AppManager.GetLangString("topicLevel4") + "(" + AppManager.GetLangString("capacityTextThree") + ")";
                break;
        }

        string gratzText = AppManager.GetLangString(msgKey);
        gratzText = string.Format(gratzText, typeStr, olympicDateStr);

        // The popup shows only when the previous day's leader is the current user.
        RequestOlympicStat(request =>
        {
            if (request.leader_last_day.user.current_user)
                {
                    Singleton<PopupController>.I.Show(gratzText, 4f);
                }
        }, typeId);
    }

    /// <summary>
    /// Make a request to service to get manual Homework data
    /// </summary>
    /// <param name="callback">Callback to announce return of response to caller.</param>
    IEnumerator LoadManualHomeworkCrt(Action<ManualHomeworkResponse> callback, GameType type)
    {
        string url = SERVER_URL;
        WWWForm form = new WWWForm();
        form.AddField("token", Token);

        // Multiply uses its own endpoint and sends no game_type; other types send their enum
        // value.
        if (type != GameType.Multiply)
        {
            form.AddField("game_type", (int)type);
        }
        
        url +=  type == GameType.Multiply? HOMEWORK_MULT_URL : HOMEWORK_URL;
        
        string respStr = "";
        // The body is lowercased before parsing, so string values in the response arrive
        // lowercased.
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => respStr = s.Trim().ToLower(), service: true));

        ManualHomeworkResponse response = null;

        string checkStr = respStr.Trim().ToLower();
        if (!checkStr.Equals(string.Empty) && !checkStr.Equals("{}"))
        {
            response = JsonUtility.FromJson<ManualHomeworkResponse>(respStr);

            OnManualHomeworkPartRecieved?.Invoke();
        }

        if (response != null)
        {
            // The homework id is stored for this game type, so later statistics writes send it as
            // task_id.
            homeworkIds[(int)type] = response.id;
            response.gameType = type;
        }

        callback(response);
    }

    /// <summary>
    /// Make a request to service to map of auto Homework
    /// </summary>
    /// <param name="callback">Callback to announce return of response to caller.</param>
    IEnumerator LoadAutoHomeworkMapCrt(Action<AutoHomeworkMap, AutoHWMapAltResponse>  callback)
    {
        string url = SERVER_URL + AUTO_HOMEWORK_MAP;
        WWWForm form = new WWWForm();
        form.AddField("token", Token);

        // current_date is sent as milliseconds since the Unix epoch in UTC.
        double mls = (System.DateTime.UtcNow - System.DateTime.UnixEpoch).TotalMilliseconds;
        form.AddField("current_date", mls.ToString());
        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url,
            form,
            (s) => responseStr = s,
            service: true));
        AutoHomeworkMap map = null;
        AutoHWMapAltResponse response = null;
        // A body that does not contain "no_settings" is the map. It sets the duration and
        // remaining time, and reports the starting part count; for example, a duration of 600, 300
        // s left and 10 parts gives 5.
        if (responseStr.Length != 0 && !responseStr.Contains("no_settings"))
        {
            map = JsonUtility.FromJson<AutoHomeworkMap>(responseStr);
            autoHWTimerCap = map.game_duration;
            AutoHWTimer = map.time_remainder;
            OnHomeworkMapRecieved?.Invoke(Mathf.CeilToInt((AutoHWTimer / autoHWTimerCap) * homeworkTotalParts));
        }
        else if (responseStr.Contains("no_settings\"") && responseStr != "\"no_settings\"")
        {
            // A JSON object containing a "no_settings" value becomes the alternate response, which
            // is dropped if its response text is empty. A bare "no_settings" string or an empty
            // body leaves both results null.
            response = JsonUtility.FromJson<AutoHWMapAltResponse>(responseStr);
            if (response != null && String.IsNullOrEmpty(response.response))
                response = null;
        }

        callback(map, response);
    }

    /// <summary>
    /// Make a request to service to get auto Homework brief segment data
    /// </summary>
    /// <param name="callback">Callback to announce return of response to caller.</param>
    IEnumerator LoadAutoHomeworkCrt(Action<AutoHomeworkResponse> callback, string setId, int briefIndex)
    {
        // Requests the task sequences for one brief of a homework set.
        string url = SERVER_URL + AUTO_HOMEWORK_SET;
        Debug.Log($"set_id: {setId} brief_index: {briefIndex}");
        WWWForm form = new WWWForm();
        form.AddField("token", Token);
        form.AddField("set_id", setId);
        form.AddField("brief_index", briefIndex);
        string respStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, 
            form, 
            (s) => respStr = s,
            service: true));

        AutoHomeworkResponse response = null;

        string respStrCheck = respStr.Trim().ToLower();
        if (!respStrCheck.Equals(string.Empty) && !respStrCheck.Equals("{}"))
        {
            response = JsonUtility.FromJson<AutoHomeworkResponse>(respStr);
        }

        // An empty or topic-less reply clears the auto homework, returns to the standard games and
        // shows a data error, and the callback never runs.
        if (response == null || response.topic == null || response.topic.Length == 0)
        {
            ClearAutoHomework();
            Singleton<GameSelection>.I.GoStandardGames();
            Singleton<PopupController>.I.Show(AppManager.GetLangString("data_error"));
            yield break;
        }

        // The statistics object is keyed by user and task settings, loaded and saved before the
        // caller receives the brief.
        _newStat.GetData(UserName, response.calculate, response.game_type, response.digits, response.speed);
        _newStat.SetSaveKey(true, true);
        _newStat._loadData.LoadInfo();
        _newStat._saveData.SaveInfo();
        callback(response);
    }

    /// <summary>
    /// Write standard result to API service stats
    /// </summary>
    /// <param name="callback">Callback invoked at end or response recieved process.</param>
    IEnumerator WriteStatCrt(Action<bool> callback, StatisticsRequest statReq)
    {
        // The token, theme, speed, result and task fields always go to the server.
        WWWForm form = new WWWForm();
        form.AddField("token", statReq.token);
        form.AddField("theme", JsonUtility.ToJson(statReq.theme));

        form.AddField("speed", statReq.speed.ToString("0.00"));
        // The action count is the current sequence's length when one exists, otherwise the
        // caller's value.
        form.AddField("actions", currentSequenceResponse?.sequence.Length ?? statReq.actions);
        form.AddField("calculate", statReq.calculate);
        form.AddField("digits", statReq.digits);
        form.AddField("result", statReq.result);
        form.AddField("in_string", statReq.oneString ? 1 : 0);
        form.AddField("task_id", statReq.task_id);
        form.AddField("type", (int)statReq.gameType);
        form.AddField("optype", statReq.optype);
        form.AddField("opnum", statReq.opnum);

        // передача данных об игре на сервер
        long res = 0;
        // The sequence, start time and both answers are added only when start_time parses as a
        // positive number, which a locally generated sequence never has.
        bool valid = currentSequenceResponse != null && long.TryParse(currentSequenceResponse.start_time, out res);
        if (valid && res > 0)
        {
            form.AddField("sequence", SorobanUtility.GetSequenceString(currentSequenceResponse.sequence));
            form.AddField("start_time", currentSequenceResponse.start_time);
            form.AddField("correct_answer", statReq.correctAnswer);
            form.AddField("input_answer", statReq.inputAnswer);
        }
        
        string url = SERVER_URL + STAT_URL;
        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        // Success means any non-empty body, whatever it contains.
        callback(!responseStr.Equals(string.Empty));
    }


    IEnumerator WriteMultStatCrt(ICallback callback, MultStatisticsRequest statReq)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", statReq.token);
        form.AddField("time", statReq.time.ToString("0.00"));
        form.AddField("factor", statReq.factor);
        form.AddField("digits", statReq.digits);
        form.AddField("task_id", statReq.task_id);
        form.AddField("show_time", statReq.show_time.ToString());
        
        string url = SERVER_URL + STAT_MULT_URL;
        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        // Success is any non-empty reply, reported with CallbackAction.DataSave.
        callback?.Notify(!responseStr.Equals(string.Empty), CallbackAction.DataSave);
    }

/// <summary>
/// Write auto / homwork result to server statistics
/// </summary>
/// <param name="gameType">Game type is required for child classes that are not 100% Sequence dependent - ie. Multiply</param>
/// <param name="callback">Callback handler for outcome</param>
/// <param name="correctAnswer">latest slider value as expected user input</param>
/// <param name="inputAnswer">latest user input</param>
/// <param name="time">latest time for multiply game class</param>
/// <param name="factor">latest factor for multiply game class</param>
IEnumerator WriteAutoHWStatCrt(GameType gameType, ICallback callback, int correctAnswer, int inputAnswer,  int time, int factor )
    {
        // Reports one auto-homework answer, with the remaining time and whether the timer ran out.
        int resultInt = correctAnswer == inputAnswer ? 1 : 0;

        // The remaining time is truncated to whole seconds. end_point is "1" once that reaches
        // zero; for example, 0.7 s gives 0 and so "1".
        int timeRemainder = (int)AutoHWTimer;
        string endPoint = (timeRemainder > 0 ? 0 : 1).ToString();

        WWWForm form = new WWWForm();
        form.AddField("token", Token);
        form.AddField("set_id", currentSetId);
        form.AddField("brief_index", currentBriefIndex);
        form.AddField("result", resultInt);
        form.AddField("brief_timer", timeRemainder);
        // Only Multiply sends the time and factor values.
        if (gameType == GameType.Multiply)
        {
            form.AddField("time", time);
            form.AddField("factor", factor);
        }
       
        form.AddField("end_point", endPoint);
  
        string debugMessage = $"set_id:{currentSetId}, " +
            $"brief_index:{currentBriefIndex}, result:{resultInt}, " +
            $"brief_timer:{timeRemainder}, time:{time}, factor:{factor}";

        // передача данных об игре на сервер
        long res = 0;
        // The sequence details are attached under the same positive start_time rule as
        // WriteStatCrt.
        if (currentSequenceResponse != null && long.TryParse(currentSequenceResponse.start_time, out res) && res > 0)
        {
            string sequence = SorobanUtility.GetSequenceString(currentSequenceResponse.sequence);
            string startTime = currentSequenceResponse.start_time;
            form.AddField("sequence", sequence);
            form.AddField("start_time", startTime);
            form.AddField("correct_answer", correctAnswer);
            form.AddField("input_answer", inputAnswer);

            debugMessage += $", sequence:{sequence}, start_time:{startTime}, " +
                $"correct_answer:{correctAnswer}, input_answer:{inputAnswer}";
        }

        Debug.Log(debugMessage);

        string url = SERVER_URL + AUTO_HOMEWORK_STAT;
        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        // The null check comes after the request, so the result is still sent before a null
        // callback throws.
        if (callback == null)
        {
            throw new NullReferenceException("callback is null");
        }

        callback.Notify(!responseStr.Equals(string.Empty), CallbackAction.DataSave);
    }

    /// <summary>
    /// No request is made: after one frame, success is reported.
    /// </summary>
    IEnumerator WriteOlympicSingleResult(ICallback callback, bool isCorrectAnswer)
    {
        yield return new WaitForEndOfFrame();
        callback.Notify(true, CallbackAction.DataSave);
    }

    IEnumerator WriteOlympicTotalResult(Action callback, int levelId, int correctAnswers, float playTime)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Token);
        form.AddField("levelId", levelId);
        form.AddField("correct_answer", correctAnswers);
        form.AddField("play_time", playTime.ToString("0.0000"));
        
        string url = SERVER_URL + SAVE_OLYMPIC_RESULT;
        string responseStr;
        // The reply is not examined; the callback runs once the request finishes.
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        callback?.Invoke();
    }

    IEnumerator GetStatCrt(GameType gameType, Action<StatResponse> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Token);
        // Statistics cover a weekly interval in the current language's lowercased name.
        form.AddField("interval", StatRange.WEEK.ToString().ToLower());
        form.AddField("lang", Language.ToString().ToLower());
        if (gameType != GameType.Multiply)
        {
            form.AddField("type", (int)gameType);
        }
        
        string url = SERVER_URL;
        if (gameType == GameType.Multiply)
        {
            url += GET_MULT_STAT_URL;
        }
        else
        {
            url += GET_STAT_URL;
        }

        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        // Empty or empty-quoted bodies end the coroutine with no statistics.
        if (responseStr.Equals(string.Empty) || responseStr.Equals("\"\""))
        {
            // The callback gets null and parsing is skipped.
            callback(null);
            yield break;
        }

        JSONNode node = JSON.Parse(responseStr);

        StatResponse response = new StatResponse();
        // Headers are copied up to whichever is shorter, the preset header array or the received
        // list.
        for (int headerIndx = 0; headerIndx < response.headers.Length && headerIndx < node["headers"].Count; headerIndx++)
        {
            response.headers[headerIndx] = node["headers"][headerIndx];
        }

        int dataCount = 0;
        // Rows are counted by indexing forward until SimpleJSON returns an empty or null node for
        // a missing index.
        while (!node["data"][dataCount].Equals(string.Empty) && !node["data"][dataCount].Equals(null))
        {
            dataCount++;
        }

        if (dataCount > 0)
        {
            response.data = new StatData[dataCount];
            for (int i = 0; i < dataCount; i++)
            {
                // Each row's JSON text is split by ParseSequenceStr, and fields beyond the row's
                // capacity are dropped.
                string[] parsedFields = SorobanUtility.ParseSequenceStr(node["data"][i].ToString());
                response.data[i] = new StatData();
                for (int j = 0; j < parsedFields.Length && j < response.data[i].fields.Length; j++)
                {
                    response.data[i].fields[j] = parsedFields[j];
                }
            }
        }
        
        callback(response);
    }


    IEnumerator GetOlympicStatCrt(Action<OlympicStatisticsRequest> callback, int levelId)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Token);
        form.AddField("levelId", levelId);

        string url = SERVER_URL + GET_OLYMPIC_STAT;

        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        JSONNode node = JSON.Parse(responseStr);
        OlympicStatisticsRequest response = new OlympicStatisticsRequest();
        // The leader entry is re-serialized and parsed into OlympicRowData, and the students are
        // counted with the same forward scan as GetStatCrt.
        response.leader_last_day = JsonUtility.FromJson<OlympicRowData>(node["leader_last_day"].ToString());

        int dataCount = 0;
        while (!node["students"][dataCount].Equals(string.Empty) && !node["students"][dataCount].Equals(null))
        {
            dataCount++;
        }

        if (dataCount > 0)
        {
            response.students = new OlympicRowData[dataCount];
            for (int i = 0; i < dataCount; i++)
            {
                // Students stays at its default when the list is empty.
                response.students[i] = JsonUtility.FromJson<OlympicRowData>(node["students"][i].ToString());
            }
        }

        callback(response);
    }

    IEnumerator GetCurrentCard(Action<CardResponse> callback)
    {
        // type is 1 on iPhone and 0 elsewhere, matching GetPlatformIntType.
        using (UnityWebRequest req = UnityWebRequest.Get(SERVER_URL + GET_CURRENT_CARD + "?type=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0") + "&token=" + Token + "&lang=" + Language.ToString().ToLower()))
        {
            yield return req.SendWebRequest();

            LogHelper.ProcessResponse(req);

            // The body is parsed after logging, whether or not the request succeeded.
            CardResponse response = JsonUtility.FromJson<CardResponse>(req.downloadHandler.text);
            callback(response);
        }
    }

    IEnumerator GetAllCards(Action<CardResponse[]> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Token);
        using (UnityWebRequest req = UnityWebRequest.Get(SERVER_URL + GET_ALL_CARDS + "?type=" + GetPlatformIntType() + "&token=" + Token + "&lang=" + Language.ToString().ToLower()))
        {
            yield return req.SendWebRequest();

            LogHelper.ProcessResponse(req);

            // The top-level JSON array is read through JsonArrayHelper.
            CardResponse[] response = JsonArrayHelper.FromJson<CardResponse>(req.downloadHandler.text);
            callback?.Invoke(response);
        }
    }

    IEnumerator ProfileSelect(string token, Action<ProfileSelectResponce> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", token);

        string url = SERVER_URL + PROFILE_SELECT;
        string responseStr = string.Empty;
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        // A parse exception becomes a response carrying the error message, so the callback always
        // runs.
        try
        {
            var select = JsonUtility.FromJson<ProfileSelectResponce>(responseStr);
            callback?.Invoke(select);
        }
        catch (Exception e)
        {
            callback?.Invoke(new ProfileSelectResponce {error = e.Message});
        }
    }

    private static string GetPlatformIntType()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0";
    }

    IEnumerator GetAllCardsStudent(Action<CardResponse[]> callback)
    {
        using (UnityWebRequest webReq = UnityWebRequest.Get(SERVER_URL + GET_ALL_CARDS_STUDENT + "?type=" + GetPlatformIntType() + "&token=" + Token))
        {
            yield return webReq.SendWebRequest();

            LogHelper.ProcessResponse(webReq);

            CardResponse[] response = JsonArrayHelper.FromJson<CardResponse>(webReq.downloadHandler.text);
            callback(response);
        }
    }

    IEnumerator GetCardInfo(CardResponse card, Action<CardResponse> callback)
    {
        using (UnityWebRequest webReq = UnityWebRequest.Get(SERVER_URL + GET_CARD_INFO + "?type=" + GetPlatformIntType() + "&token=" + Token + "&id=" + card._id))
        {
            yield return webReq.SendWebRequest();

            LogHelper.ProcessResponse(webReq);

            CardResponse response = JsonUtility.FromJson<CardResponse>(webReq.downloadHandler.text);
            // A reply without puzzles keeps the puzzles from the card that was passed in.
            if (response.puzzles == null) { response.puzzles = card.puzzles; }
            callback(response);
        }
    }

    IEnumerator GetAccessAr(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Token);

        string url = SERVER_URL + ACCESS_AR;
        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, form, s => responseStr = s, service: true));

        Api.Types.AccessStatus response = JsonUtility.FromJson<Api.Types.AccessStatus>(responseStr);
        // A null parse result counts as no access.
        callback(response != null ? response.status : false);
    }
    
    IEnumerator GetAccessCYNOTIA(Action<Api.Types.AccessStatus> callback)
    {
        // The token travels in the query string, and no form is sent.
        string url = $"{SERVER_URL}{ACCESS_CYNOTIA}?token={Token}";
        string responseStr = "";
        yield return StartCoroutine(ApiHelper.SendRequest(url, null, s => responseStr = s, service: true));

        Api.Types.AccessStatus response = JsonUtility.FromJson<Api.Types.AccessStatus>(responseStr);
        callback(response);
    }

    IEnumerator GetTexture(string iconUrl, Action<Texture2D> callback)
    {
        // Slashes are trimmed from both ends of the icon path before it is joined to the universal
        // URL.
        using (UnityWebRequest webReq = UnityWebRequestTexture.GetTexture(ApiHelper.universalUrl + iconUrl.Trim(new char[]{'/'})))
        {
            yield return webReq.SendWebRequest();

            // On a network or HTTP error, the error is logged and the callback is never called.
            if (webReq.isNetworkError || webReq.isHttpError)
            {
                Debug.Log(webReq.error);
                yield break;
            }

            Texture2D tex = ((DownloadHandlerTexture)webReq.downloadHandler).texture;
            callback(tex);
        }
    }

    IEnumerator GetSprite(string iconUrl, int size, Action<Sprite> callback)
    {
        Debug.Log("GetSprite 1." + iconUrl);
        using (UnityWebRequest webReq = UnityWebRequestTexture.GetTexture(ApiHelper.universalUrl + iconUrl.Trim(new char[]{'/'})))
        {
            yield return webReq.SendWebRequest();
            if (webReq.isNetworkError || webReq.isHttpError)
            {
                Debug.LogError(webReq.error);
                yield break;
            }

            Texture2D tex = ((DownloadHandlerTexture)webReq.downloadHandler).texture;
            // A positive size resamples the texture to a size × size square. Otherwise the sprite
            // is width × width, so the texture must be at least as tall as it is wide. The pivot
            // is the center.
            if (size > 0) { tex.Bilinear(size, size); }
            else { size = tex.width; }
            callback?.Invoke(Sprite.Create(tex, new Rect(0, 0, size, size), Vector2.one / 2));
        }
    }
    /// <summary>
    /// Same as the other overload, but passes cardResponse back with the sprite so the caller can
    /// match it to its card.
    /// </summary>
    IEnumerator GetSprite(string iconUrl, int size, Action<CardResponse, Sprite> callback, CardResponse cardResponse = null)
    {
        Debug.Log("GetSprite 1." + iconUrl);
        using (UnityWebRequest webReq = UnityWebRequestTexture.GetTexture(ApiHelper.universalUrl + iconUrl.Trim(new char[]{'/'})))
        {
            yield return webReq.SendWebRequest();
            if (webReq.isNetworkError || webReq.isHttpError)
            {
                Debug.LogError(webReq.error);
                yield break;
            }

            Texture2D tex = ((DownloadHandlerTexture)webReq.downloadHandler).texture;
            if (size > 0) { tex.Bilinear(size, size); }
            else { size = tex.width; }
            callback?.Invoke(cardResponse, Sprite.Create(tex, new Rect(0, 0, size, size), Vector2.one / 2));
        }
    }

    public static IEnumerator GetAssetBundle(string url, int version, Action<AssetBundle> callback)
    {       
        // The version goes to Unity's bundle cache as a uint. Being static, this coroutine still
        // needs a MonoBehaviour to run it.
        using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(url, (uint) version))
        {
            yield return request.SendWebRequest();

            // A failed download logs the error and calls back with null.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
                callback(null);
                yield break;
            }

            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            callback(bundle);
        }
    }
    
    /// <summary>
    /// The current save is written only when the app goes into pause, not when it resumes.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Saves.SaveManager.currentSave?.Save();
        }
    }
    
    /// <summary>
    /// The current save, if any, is also written when the app quits.
    /// </summary>
    private void OnApplicationQuit()
    {
        Saves.SaveManager.currentSave?.Save();
    }
    
    /// <summary>
    /// Opens the site chosen by GetUrlByLanguage for the current interface language.
    /// </summary>
    public void LaunchCYNOTIA()
    {
        Application.OpenURL(GetUrlByLanguage(Language));
    }

    /// <summary>
    /// Only iPhone gives "iOS"; every other platform, the editor included, gives "Android".
    /// </summary>
    public static string GetPlatformType()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
    }
}
