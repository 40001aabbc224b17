using UnityEngine;

/// <summary>
/// A game host that can be set up, replayed, advanced and finished by its game.
/// </summary>
public interface IReusable
{
    void Preset(params object[] args);
    void Reuse();
    void NextGame();
    void Finish(Vector2 gameStat);
}
