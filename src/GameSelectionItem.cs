/*
 * A clickable item for one game type. When clicked, it sets up the shared GameSettings for its
 * serialized type. It then raises GameChosenEvent with the object that starts the game, the type,
 * the game class to run and the input panel to use. Once the event is raised, the item glides
 * toward the GameTypeIndicator, snaps back to its starting pose and has the indicator shown for
 * its type. Start caches the settings and that starting pose, and Update runs the glide while
 * Clicked leaves animateDown set.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameSelectionItem : Clickable
{
    /// <summary>
    /// Raised from SelectGame for every type except Map. The arguments are the starter, the chosen
    /// type, the game class for that type and the numpad or olympic input panel.
    /// </summary>
    public static event Action<IGameStarter, GameType, Type, INumpadInput> GameChosenEvent;

    [SerializeField]
    private GameType type;

    [SerializeField]
    private MonoBehaviour gameManager;

    private GameSettings gameSettings;

    private Vector3 defaultPosition;
    private Quaternion defaultRotation;

    private bool animateDown = false;
    private bool available = true;

    /// <summary>
    /// Holds null when Start finds no object tagged "NewStat".
    /// </summary>
    public NewDataStat _newStat;

    public void SetAvailability(bool available)
    {
        this.available = available;
    }

    protected override void Clicked(Component[] components)
    {
        // Ignores the click unless the first hit component is this item's own transform.
        if (components == null || components[0] != transform)
            return;

        if (!available)
        {
            // An unavailable item only shows a localized popup for 1.5 seconds and starts nothing.
            Singleton<PopupController>.I.Show(AppManager.GetLangString("game_unavailable"), 1.5f);
            return;
        }

        Singleton<SorobanAnimator>.I.ResetQueue();

        SelectGame();

        // Update picks this flag up on the next frame and moves the item until AnimateDown clears
        // it.
        animateDown = true;
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame);
        Singleton<Session>.I.UpdateMaxTopicIds();
    }

    private void Start()
    {
        gameSettings = Singleton<DisplayController>.I.gameSettings;

        defaultPosition = transform.position;
        defaultRotation = transform.rotation;

        _newStat = GameObject.FindGameObjectWithTag("NewStat")?.GetComponent<NewDataStat>();
        _newStat?.SetOnlySaveKey(1);
    }

    private void Update()
    {
        if (animateDown)
            AnimateDown();
    }

    private void AnimateDown()
    {
        // Moves a fixed share of the remaining distance each frame, so the motion slows as it
        // nears the target. At 60 fps the factor is about 4 × 0.0167 ≈ 0.067, so each frame covers
        // roughly 7% of the gap.
        transform.position = Vector3.Lerp(transform.position, Singleton<GameTypeIndicator>.I.transform.position, 4.0f * Time.deltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, Singleton<GameTypeIndicator>.I.transform.rotation, Time.deltaTime);

        // Only the position ends the glide, so the slower rotation may not have reached the target
        // when it stops. The item then jumps back to the pose cached in Start, and the indicator
        // takes its place.
        if ((Singleton<GameTypeIndicator>.I.transform.position - transform.position).magnitude < 0.02f)
        {
            animateDown = false;
            transform.position = defaultPosition;
            transform.rotation = defaultRotation;
            Singleton<GameTypeIndicator>.I.PlaceIndicator(type);
        }
    }

    private void SelectGame()
    {
        // Clears any homework-specific values (date, show time, answer time, game count back to 1)
        // before the new type is written.
        gameSettings.PresetGame(null);
        gameSettings.GameType = type;
        // _newStat is null when Start found no object with the tag, as Start allows.
        if (_newStat != null)
        {
            _newStat.GameType = Convert.ToInt32(type);
            _newStat._loadData.LoadOnlyDayInfo();
        }

        UIPrimeController ui = Singleton<UIPrimeController>.I;
        var numpad = ui.keyboardPanel;
        switch (type)
        {   
            case GameType.Map:
                // Map loads its own scene and returns early, so no GameChosenEvent is raised for
                // it.
                GameHelper.SceneLoad("Map", OnLoaded);
                return;
            case GameType.PlusMinus:
            case GameType.Plus:
            case GameType.Minus:

                Singleton<DisplayController>.I.GoSettings();
                ui.GoSoroban(true);
                Singleton<DisplayController>.I.abacus.ToggleControllable(false);
                GameChosenEvent?.Invoke(ui.sorobanPanel, type, typeof(SorobanStandardGame), numpad);
                break;
            case GameType.Multiply:
                Singleton<DisplayController>.I.GoSettings();
                ui.GoSorobanMultiply(true);
                Singleton<DisplayController>.I.abacus.ToggleControllable(false);
                GameChosenEvent?.Invoke(ui.sorobanMultiplyPanel, type, typeof(MultiplyStandardGame), numpad);
                break;
            case GameType.GuessNumber:
                Singleton<GuessNumber>.I.Init();
                Singleton<DisplayController>.I.abacus.ToggleControllable(false);
                GameChosenEvent?.Invoke(Singleton<GuessNumber>.I, type, typeof(GuessNumberStandardGame), numpad);
                break;
            case GameType.Olympic:
                ((IReusable)gameManager).Preset(Singleton<DisplayController>.I.gameSettings);
                GameChosenEvent?.Invoke((IGameStarter)gameManager, type, typeof(SorobanOlympicGame), ui.olympicInputPanel);
                break;
        }

    }

    internal static void SelectGame(GameType gameType)
    {
        // Finds only loaded, active items and takes the first one whose type matches. When none
        // matches, nothing happens.
        var item = FindObjectsOfType<GameSelectionItem>().FirstOrDefault(item => item.type == gameType);
        if (item != null)
        {
            // Only the soroban and multiply types can be chosen this way. Any other type is
            // ignored.
            if (gameType == GameType.PlusMinus || gameType == GameType.Plus || gameType == GameType.Minus || gameType == GameType.Multiply)
            {
                // Start is called by hand so gameSettings is set even if Unity has not run Start
                // on this item yet. This also re-caches its current pose as the default.
                item.Start();
                item.SelectGame();
            }
        }
    }

    private void OnLoaded(AsyncOperation param)
    {
        AppManager.ResetTextLanguage();
        Singleton<UIPrimeController>.I.GoMap();
    }
}
