/// <summary>
/// One game's rules, run by a host panel. Init and ConfirmAnswer take their arguments by position,
/// as each host documents.
/// </summary>
public interface IGame
{
    GameType GameType { get; }
    void Init(params object[] args);
    void OnInterrupt();
    void ConfirmAnswer(params object[] args);
    /// <summary>
    /// Finishes an answer once its callbacks are done; false if the game is replayed instead of
    /// counted.
    /// </summary>
    bool RestConfirmAnswer(ref int gameCount);
}
