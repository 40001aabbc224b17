using System;
using Cinemachine;
using Saves;
using UI;
using UnityEngine;

/// <summary>
/// Runs a level of the world game: its player, camera and input, pause, saved progress and the way out. While a
/// level runs, GameManager.I is not null.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public Platformer.LockController lockPrefab;
    /// <summary>
    /// The on-screen controls (stick and buttons).
    /// </summary>
    public GameObject mobileInput;
    public AlarmButtons alarmButtons;
    public CinemachineBrain cinemachineBrain;
    public CinemachineFreeLook CinemachineFreeLook;
    public ScaleGrandPa scaleGrandPa;
    public SoundController soundController;
    /// <summary>
    /// How many numbers the sum of a trap or a chest has.
    /// </summary>
    public int sequenceLength = 3;

    /// <summary>
    /// Raised once, when the level's GameManager has started.
    /// </summary>
    public static event Action callBackAfterGameManagerStart;

    public ThirdPersonCharacter player => ThirdPersonCharacter.I;

    /// <summary>
    /// Asks the server for a sum to solve, by the sequence request of the school games: addition and subtraction on
    /// the player's highest topic. A digits value below 1 takes the player's own digit limit.
    /// </summary>
    public static void RequestSequence(Action<SequenceResponse> callback, int digits = 1)
    {
        var session = Singleton<Session>.I;
        int topic = Mathf.Clamp(session.MaxTopicId, 0, SorobanUtility.TOPIC_SIZE[(int)GameType.PlusMinus] - 1);
        var capacity = (Capacity)Mathf.Clamp(digits < 1 ? session.digits : digits, 1, session.MaxCapacity);
        session.RequestSorobanSequence(new[] { topic }, GameType.PlusMinus, I.sequenceLength, capacity, "", "",
            false, callback);
    }

    /// <summary>
    /// Gives the player the controls back (true) or takes them while a panel asks a sum. With cameraActive false the
    /// camera stops following the player, so that it can be placed (CameraManager.ToPosition).
    /// </summary>
    public void SetInputActive(bool active, bool cameraActive = true)
    {
        mobileInput.SetActive(active);
        cinemachineBrain.enabled = cameraActive;
    }

    /// <summary>
    /// Stops the level's clock (true) or lets it run again.
    /// </summary>
    public void SetPause(bool pause)
    {
        Time.timeScale = pause ? 0f : 1f;
    }

    public void ShowPauseUI()
    {
        SetPause(true);
        Singleton<UIPanelManager>.I.Show<MenuPanel>();
    }

    public void Resume()
    {
        SetPause(false);
        Singleton<UIPanelManager>.I.Show<GamePanel>();
    }

    /// <summary>
    /// Saves the level and leaves it for the start scene.
    /// </summary>
    public void Exit()
    {
        Exit(true, false);
    }

    /// <summary>
    /// Leaves the level for the start scene: save writes its progress first, cloudSave also sends the save to the
    /// cloud before leaving.
    /// </summary>
    public void Exit(bool save, bool cloudSave)
    {
        SetPause(false);
        if (save)
            SaveGame();
        if (cloudSave)
            SaveManager.CloudSave(() => GameHelper.SceneLoad("start"));
        else
            GameHelper.SceneLoad("start");
    }

    /// <summary>
    /// Writes the level's progress into the save and stores it: the player's place, the bead parts collected, the
    /// totals, the chests opened, whether the map shows them and the time played today.
    /// </summary>
    public void SaveGame()
    {
        var level = SaveManager.currentSave.GetLevel(Singleton<AppManager>.I.CurrentWorldIndex);
        var settings = Singleton<PlatformerSettings>.I;
        level.playerPos = player.transform.position;
        level.playerRot = player.transform.eulerAngles;
        foreach (var bead in Singleton<LevelManager>.I.beads)
            level.collectItems[bead.name] = !bead.gameObject.activeSelf;
        level.totalBeads = settings.totalBeads;
        level.totalKillEnemy = settings.totalKillEnemy;
        level.countChest = Singleton<LevelManager>.I.numChest;
        level.showMapChest = Singleton<MapManager>.I.showMapChest;
        SaveTime();
    }

    /// <summary>Writes the time played today into the save and stores it.</summary>
    public void SaveTime()
    {
        SaveManager.currentSave.today = Singleton<Timer>.I.GetToday();
        SaveManager.currentSave.gameTime = Singleton<Timer>.I.timer;
        SaveManager.currentSave.Save();
    }

    /// <summary>
    /// Puts the level back as the save holds it. The bead parts collected count again: every needParts of them make
    /// a bead.
    /// </summary>
    public void LoadGame()
    {
        var level = SaveManager.currentSave.GetLevel(Singleton<AppManager>.I.CurrentWorldIndex);
        var settings = Singleton<PlatformerSettings>.I;
        var levelManager = Singleton<LevelManager>.I;
        player.transform.position = level.playerPos;
        player.transform.eulerAngles = level.playerRot;
        int parts = 0;
        foreach (var bead in levelManager.beads)
        {
            bool collected = level.collectItems.TryGetValue(bead.name, out bool value) && value;
            bead.gameObject.SetActive(!collected);
            parts += collected ? 1 : 0;
        }
        // Each opened chest took needBeads of the beads the parts made.
        settings.AllBeads = Mathf.Max(0, parts / settings.needParts - level.countChest * settings.needBeads);
        settings.currentParts = parts % settings.needParts;
        settings.totalBeads = level.totalBeads;
        settings.totalKillEnemy = level.totalKillEnemy;
        levelManager.numChest = level.countChest;
        levelManager.ShowChests();
        Singleton<MapManager>.I.showMapChest = level.showMapChest;
        UI.BeadProgress.I.UpdateView();
        settings.gamePanel.UpdateView();
    }

    /// <summary>
    /// Starts the level's save afresh: the player at the level's start, nothing collected or opened.
    /// </summary>
    public void ResetSave()
    {
        var data = Singleton<AppManager>.I.currentLevelData;
        var level = SaveManager.currentSave.GetLevel(Singleton<AppManager>.I.CurrentWorldIndex);
        level.collectItems.Clear();
        level.totalBeads = level.totalKillEnemy = level.countChest = 0;
        level.showMapChest = false;
        level.SetDefaults(data.startPos, data.startRotY);
        SaveManager.currentSave.Save();
    }

    private void Start()
    {
        var save = SaveManager.currentSave;
        if (save != null)
        {
            // The daily limit counts on from the time already played today.
            Singleton<Timer>.I.SetTargetTime(save.targetTime, save.today);
            Singleton<Timer>.I.timer = save.gameTime;
            LoadGame();
        }
        Singleton<Sounds.AudioManager>.I?.UpdateMusic();
        callBackAfterGameManagerStart?.Invoke();
        callBackAfterGameManagerStart = null;
    }
}
