using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UI;
using UnityEngine;

/// <summary>
/// The app-wide state shared by the school app and the world game: the language texts, the cursor,
/// the levels data and the level being played, and the daily-limit and menu flags. It lives across
/// scene loads; a second copy brought by a reloaded scene destroys itself.
/// </summary>
public class AppManager : Singleton<AppManager>
{
    /// <summary>
    /// Resource holding the levels data used until a levels bundle replaces it.
    /// </summary>
    const string LEVELS_PATH = "Levels/_Levels";

    public static Lang langObj = new Lang();
    public static string LANGUAGE_PATH => Session.LANGUAGE_PATH;

    /// <summary>
    /// The languages offered in the world settings, by their code; the order is the settings
    /// panel's (Ukrainian, Russian and English first, as its quality option lists).
    /// </summary>
    public static readonly Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage>
    {
        { "uk", SystemLanguage.Ukrainian },
        { "ru", SystemLanguage.Russian },
        { "en", SystemLanguage.English },
        { "be", SystemLanguage.Belarusian },
        { "pl", SystemLanguage.Polish },
        { "ro", SystemLanguage.Romanian },
        { "it", SystemLanguage.Italian },
        { "et", SystemLanguage.Estonian }
    };

    public static bool openAllWorldsMenu;
    /// <summary>
    /// Versions of the levels and localization bundles; when both are known, the start menu
    /// downloads the bundles.
    /// </summary>
    public static string LevelHash, LocalizationHash;
    public static string gameTopic;

    private static bool _cursorHideBlocked;

    public Game.LevelsData LevelsData;
    /// <summary>
    /// The level being played, or last played; null before the first level.
    /// </summary>
    [NonSerialized] public Game.GameLevel currentLevelData;
    /// <summary>
    /// The daily play time is used up.
    /// </summary>
    [NonSerialized] public bool timerEnd;
    /// <summary>
    /// The start scene opens on the start menu (after leaving a level).
    /// </summary>
    [NonSerialized] public bool needStartMenu;

    public int CurrentWorldIndex => currentLevelData != null ? currentLevelData.index : 0;

    /// <summary>
    /// A student past the last topic, who has no daily limit.
    /// </summary>
    public bool IsGraduate => Singleton<Session>.I != null && GameHelper.CalculateOlympicId(Singleton<Session>.I.MaxTopicId) == 0;

    /// <summary>
    /// The language of the texts: the session's.
    /// </summary>
    static SystemLanguage Language => Singleton<Session>.I != null ? Singleton<Session>.I.Language : Session.DEFAULT_LANGUAGE;

    /// <summary>
    /// Position of the current language in languages; setting it switches the language.
    /// </summary>
    public static int LanguageIndex
    {
        get => languages.Values.ToList().IndexOf(Language);
        set
        {
            var language = languages.Values.ElementAt(value);
            if (language != Language)
                Singleton<Session>.I.ChangeLanguage(language);
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        if (LevelsData == null)
            LevelsData = JsonConvert.DeserializeObject<Game.LevelsData>(Resources.Load<TextAsset>(LEVELS_PATH).text);
        UpdateGameData(LevelsData);
        InitLang();
    }

    public static string GetLangString(string key)
    {
        return langObj.GetString(key);
    }

    /// <summary>
    /// The text of key, or fallback (if given) when there is none.
    /// </summary>
    public static string GetLanguageString(string key, string fallback = null)
    {
        var text = langObj.GetString(key);
        return text == key && fallback != null ? fallback : text;
    }

    public static string GetCardLanguageString(int arCode, string title)
    {
        return langObj.GetCardString(arCode, title);
    }

    /// <summary>
    /// Loads the texts of the current language.
    /// </summary>
    public static void InitLang()
    {
        langObj.SetLanguage(LANGUAGE_PATH, Language.ToString());
    }

    /// <summary>
    /// Loads the texts of the current language and shows them on every active localized text.
    /// </summary>
    public static void ResetTextLanguage()
    {
        InitLang();
        foreach (var helper in FindObjectsOfType<Utils.LocalizationHelper>())
        {
            helper.UpdateView();
        }
    }

    public static void SetCursorVisible(bool visible)
    {
        if (visible || !_cursorHideBlocked)
            Cursor.visible = visible;
    }

    public static void SetCursorLock(CursorLockMode mode)
    {
        if (mode == CursorLockMode.None || !_cursorHideBlocked)
            Cursor.lockState = mode;
    }

    /// <summary>
    /// While blocked, the cursor stays visible and free whatever the panels ask.
    /// </summary>
    public static void SetCursorBlockHide(bool block)
    {
        _cursorHideBlocked = block;
    }

    /// <summary>
    /// Takes new levels data (from the levels bundle) and numbers its levels.
    /// </summary>
    public void UpdateGameData(Game.LevelsData data)
    {
        LevelsData = data;
        for (int i = 0; i < data.levels.Length; i++)
        {
            data.levels[i].index = i;
        }
    }

    /// <summary>
    /// The first level, which ships with the game.
    /// </summary>
    public Levels.LevelConfig GetFirstLevel()
    {
        return LevelsData.levels[0].GetConfig();
    }

    /// <summary>
    /// Hands a new config of the levels after the first (the first one is added by the caller)
    /// and of the worlds' AR cards, indexed as the player's cards, to callback, a frame later, as an answer from the
    /// cloud would come (AllLevelsPanel's autoRun is set meanwhile).
    /// </summary>
    public void UpdateGameGonfig(Action<GameLevelConfig> callback)
    {
        AR.Utils.MonoBehaviorEx.Invoke(this, () => callback(new GameLevelConfig
        {
            levelConfigs = LevelsData.levels.Skip(1).Select(level =>
            {
                var config = level.GetConfig();
                config.index = level.index;
                return config;
            }).ToList(),
            arCards = Enumerable.Range(0, Singleton<CardsManager>.I.maxCardsCount).Select(Singleton<CardsManager>.I.GetCard)
                .Select(card => new Levels.ArCard { ar_code = card.ar_code, index = card.index, name = card.name }).ToList()
        }), 0f);
    }

    /// <summary>
    /// Starts the current level again.
    /// </summary>
    public void Restart()
    {
        // As GameManager.Exit before it leaves: out of the pause, with the time played today kept.
        Singleton<GameManager>.I.SetPause(false);
        Singleton<GameManager>.I.SaveTime();
        Singleton<FirebaseHelper>.I.OnLogin();
    }

    /// <summary>
    /// Signs the player out: the session logs out (reloading the start scene from another
    /// scene); on the start scene the user-type choice is shown again.
    /// </summary>
    public void Logout()
    {
        Saves.SaveManager.currentSave = null;
        Singleton<FirebaseHelper>.I.mode = AuthMode.Guest;
        Singleton<FirebaseHelper>.I.sorobanUser = null;
        Singleton<Session>.I.LogOut();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "start")
            Singleton<UIPanelManager>.I.Show<UIUserTypePanel>();
    }

    /// <summary>
    /// Asks before quitting; "no" goes back to the greetings.
    /// </summary>
    public void ConfirmAndExit()
    {
        Singleton<UIPanelManager>.I.Show<ConfirmPanel>()
            .Init(GetLangString("ConfirmationQuestionText"), Application.Quit, Singleton<UIPanelManager>.I.GetPanel<UIGreetings>());
    }
}
