using System;
using UnityEngine;

/// <summary>
/// The start of a game chosen by hand, shown with the settings screen. A chosen mode
/// (GameSelectionItem.GameChosenEvent) tells it the starter panel, the game class and the input
/// panel; the start button then hands a new game of that class to the starter.
/// </summary>
public class ManualStarter : MonoBehaviour
{
    public IGameStarter Starter { get; private set; }

    /// <summary>
    /// The game last started here; null until a chosen mode is started.
    /// </summary>
    [NonSerialized]
    public IGame game;

    private GameType gameType;
    private Type gameClass;
    private INumpadInput numpadInput;

    private void Awake()
    {
        GameSelectionItem.GameChosenEvent += OnGameChosen;
    }

    private void OnDestroy()
    {
        GameSelectionItem.GameChosenEvent -= OnGameChosen;
    }

    /// <summary>
    /// A new game object each start, so nothing counted in one run is carried into the next.
    /// </summary>
    public void OnStartButton()
    {
        game = (IGame)Activator.CreateInstance(gameClass);
        Starter.OnStartGame(gameType, game, numpadInput);
    }

    private void OnGameChosen(IGameStarter starter, GameType type, Type gameClass, INumpadInput numpad)
    {
        Starter = starter;
        gameType = type;
        this.gameClass = gameClass;
        numpadInput = numpad;
    }
}
