using System;
using UnityEngine;

/// <summary>
/// A panel that runs a game with the given numpad; returnAction gets the game's result when it
/// finishes.
/// </summary>
public interface IGameStarter
{
    void OnStartGame(GameType gameType, IGame game, INumpadInput numpadInput, Action<Vector2> returnAction = null);
}
