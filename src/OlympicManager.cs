/*
 * Runs an olympic round as a chain of themed sets. The sets come from the OlympicSettings entry
 * picked by OlympicId, which is derived from the session's highest topic. Preset resets the
 * counters and prepares the first set, and OnStartGame hands the game to the soroban panel with
 * ReturnFromSet as its callback. Each return either prepares the next set and starts it after a
 * two-second pause, or records the score and restarts through Reuse. GenerateThemeSettings reads
 * games[levelCount] and then advances it, so a set's settings must be prepared before that set is
 * played.
 */
using System.Collections;
using UnityEngine;

public class OlympicManager : MonoBehaviour, IGameStarter, IReusable
{
    [SerializeField] OlympicSettings[] settings;

    public int OlympicId { get; private set; }

    /// <summary>
    /// Kept from the last Preset so Reuse can rerun the same setup after a finished round.
    /// </summary>
    object[] reusableArgs;

    GameSettings gameSettings;
    int levelCount;
    IGame game;
    INumpadInput numpadInput;

    /// <summary>
    /// Counts the games left in the round: the sum of every set's gameCount, lowered as sets finish
    /// and shown by PrepareSettings.
    /// </summary>
    int gameCounter;

    public void Preset(params object[] args)
    {
        Singleton<DisplayController>.I.ShowManualStarter();
        reusableArgs = args;
        int topicId = Singleton<Session>.I.MaxTopicId;
        OlympicId = GameHelper.CalculateOlympicId(topicId);
        gameCounter = 0;
        for (int i = 0; i < settings[OlympicId].games.Length; i++)
        {
            gameCounter += settings[OlympicId].games[i].gameCount;
        }
        // args[0] must be the GameSettings instance; any other type makes this cast throw.
        gameSettings = (GameSettings)args[0];
        levelCount = 0;
        PrepareSettings();
        Singleton<GameTypeIndicator>.I.ToggleTrigger(true);
    }

    public void Reuse()
    {
        Preset(reusableArgs);
    }

    public void OnStartGame(GameType gameType, IGame game, INumpadInput numpadInput, System.Action<Vector2> returnAction)
    {
        this.game = game;
        this.numpadInput = numpadInput;
        Singleton<UIPrimeController>.I.sorobanPanel.OnStartGame(settings[OlympicId].gameType, game, numpadInput, ReturnFromSet);
    }

    public void NextGame()
    {
        PrepareSettings();
        StartCoroutine(StartNextSet());
    }

    public void Finish(Vector2 gameStat)
    {
        Debug.Log($"Olympics done: {gameStat}");
        int correct = (int)gameStat.x;
        float time = gameStat.y;
        Singleton<DBManager>.I.InsertOlympicScore(OlympicId, correct, time);
        Singleton<Session>.I.RequestWriteOlympicTotalResult(null, OlympicId, correct, time);
        Reuse();
    }

    /// <summary>
    /// levelCount already points past the set that just ended, so games[levelCount - 1] is that
    /// set. With counts {5, 3}, Preset gives 8 and levelCount 1. The first return leaves 3 and
    /// prepares set two, making levelCount 2. The second return sees 2 &gt;= 2 and finishes.
    /// </summary>
    void ReturnFromSet(Vector2 gameStat)
    {
        if (levelCount >= settings[OlympicId].games.Length)
        {
            Finish(gameStat);
        }
        else
        {
            gameCounter -= settings[OlympicId].games[levelCount - 1].gameCount;
            NextGame();
        }
    }

    ManualHomeworkResponse GenerateThemeSettings(int settingsId)
    {
        // Every themeId and improvedIds entry must be below TOPIC_SIZE for the game type, or the
        // index throws; a repeated id just sets 1 again.
        int[] topics = new int[SorobanUtility.TOPIC_SIZE[(int)settings[settingsId].gameType]];
        topics[settings[settingsId].games[levelCount].themeId] = 1;
        for (int i = 0; i < settings[settingsId].games[levelCount].improvedIds.Length; i++)
        {
            topics[settings[settingsId].games[levelCount].improvedIds[i]] = 1;
        }
        ManualHomeworkResponse settingsData = new ManualHomeworkResponse()
        {
            actions = settings[settingsId].actions,
            am = 1,
            calculate = 1,
            date = string.Empty,
            digits = settings[settingsId].capacity,
            gameType = settings[settingsId].gameType,
            game_count = settings[settingsId].games[levelCount].gameCount,
            id = string.Empty,
            opnum = string.Empty,
            optype = string.Empty
        };
        settingsData.repeat = settings[settingsId].repeat ? 1 : 0;
        settingsData.game_time = 0;
        settingsData.show_time = 0;
        settingsData.speed = settings[settingsId].speed;
        settingsData.topic = topics;
        settingsData.oneString = settings[settingsId].oneString;
        levelCount++;

        return settingsData;
    }

    void PrepareSettings()
    {
        ManualHomeworkResponse themeSettings = GenerateThemeSettings(OlympicId);
        gameSettings.GameType = GameType.Olympic;
        gameSettings.Init(false);
        gameSettings.PresetGame(themeSettings);
        Singleton<UIPrimeController>.I.GoOlympic().ShowGameCount(gameCounter);
    }

    /// <summary>
    /// Waits two seconds, then starts the already prepared set with the game and numpad stored by
    /// OnStartGame.
    /// </summary>
    IEnumerator StartNextSet()
    {
        yield return new WaitForSeconds(2);
        Singleton<UIPrimeController>.I.sorobanPanel.OnStartGame(settings[OlympicId].gameType, game, numpadInput, ReturnFromSet);
    }
}

[System.Serializable]
[CreateAssetMenu]
public class OlympicSettings : ScriptableObject
{
    [System.Serializable]
    public struct ThemedGame
    {
        public int gameCount;
        public int themeId;
        public int[] improvedIds;
    }

    public ThemedGame[] games;
    public int actions;
    public int capacity;
    public float speed;
    public GameType gameType;
    public bool oneString;
    public bool repeat;
    public bool acceptWrongAnswer;
}
