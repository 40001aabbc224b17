/// <summary>
/// Camera positions of the school scene; the value indexes SceneCamera's serialized places, and
/// an index past them falls back to Main.
/// </summary>
public enum SceneCameraPlace
{
    Main,
    GameSelection,
    PreGame,
    Settings,
    GameActionCloseView,
    GameActionOverallView,
    GameActionMultiply,
    GameActionGuessNumber
}
