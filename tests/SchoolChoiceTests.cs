using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Choices made before a game: the mode the start button starts, and the theme of the sums.
/// </summary>
public class SchoolChoiceTests : GameTest
{
    class Starter : IGameStarter
    {
        public GameType type;
        public IGame game;

        public void OnStartGame(GameType gameType, IGame game, INumpadInput numpadInput, Action<Vector2> returnAction = null)
        {
            type = gameType;
            this.game = game;
        }
    }

    [Fact]
    public void StartButtonHandsANewGameOfTheChosenModeToItsStarter()
    {
        var manualStarter = new GameObject("ManualStarter").AddComponent<ManualStarter>();
        var starter = new Starter();
        var chosen = (Action<IGameStarter, GameType, Type, INumpadInput>)typeof(GameSelectionItem)
            .GetField(nameof(GameSelectionItem.GameChosenEvent), BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        chosen(starter, GameType.Multiply, typeof(MultiplyStandardGame), null);
        manualStarter.OnStartButton();
        var first = starter.game;
        manualStarter.OnStartButton();

        Assert.Equal(GameType.Multiply, starter.type);
        Assert.IsType<MultiplyStandardGame>(starter.game);
        Assert.NotSame(first, starter.game);
        Assert.Same(starter.game, manualStarter.game);
    }

    [Fact]
    public void ChosenThemeIsTheOneAskedForAndTheOneMarked()
    {
        var session = new GameObject("Session").AddComponent<Session>();
        typeof(Session).GetField("homeworkIds", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session, new string[11]);
        var settings = new GameObject("Display").AddComponent<DisplayController>().gameSettings =
            new GameObject("Settings").AddComponent<GameSettings>();
        var themes = new GameObject("Themes").AddComponent<UIThemesManager>();
        var buttons = new UIThemeBtn[3];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = new GameObject("Theme" + i, typeof(Image)).AddComponent<UIThemeBtn>();
            buttons[i].id = i;
            buttons[i].transform.SetParent(themes.transform);
        }

        buttons[2].OnClick();

        Assert.Equal(new[] { 2 }, settings.ThemeIds);
        Assert.Equal(Color.white, buttons[2].GetComponent<Image>().color);
        Assert.Equal(Color.grey, buttons[1].GetComponent<Image>().color);
    }
}
