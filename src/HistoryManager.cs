/// <summary>
/// What the history scene shown before a level needs: how much of the story to show and the level
/// scene to load after it.
/// </summary>
public static class HistoryManager
{
    public static HistoryCount historyCount;
    public static string sceneName;
}
