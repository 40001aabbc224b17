using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

/// <summary>
/// The world game's cards, one a world in level order, and the tools the player has opened on them: every chest
/// opened in a world opens one tool of its card, and the card is earned when all its tools are open.
/// </summary>
public class CardsManager : Singleton<CardsManager>
{
    /// <summary>
    /// World index → which tools of its card are open; the save puts its own in.
    /// </summary>
    public Dictionary<int, bool[]> playerCards = new Dictionary<int, bool[]>();

    private List<Card> _cards;

    private List<Card> Cards
    {
        get
        {
            if (_cards == null)
                ForceInit();
            return _cards;
        }
    }

    public int maxCardsCount => Cards.Count;

    /// <summary>
    /// Reads the cards again from the levels data, e.g. after the levels bundle has been updated.
    /// </summary>
    public void ForceInit()
    {
        _cards = Singleton<AppManager>.I.LevelsData.levels
            .SelectMany(level => level.cardsData != null ? level.cardsData.cards : new Card[0]).ToList();
        for (int i = 0; i < _cards.Count; i++)
            _cards[i].index = i;
    }

    /// <summary>
    /// The card at index, or null past the last one.
    /// </summary>
    public Card GetCard(int index)
    {
        return index >= 0 && index < Cards.Count ? Cards[index] : null;
    }

    /// <summary>
    /// The card of the furthest world the player has opened a tool in (the first card before any).
    /// </summary>
    public Card GetLastCard()
    {
        return GetCard(playerCards.Count == 0 ? 0 : playerCards.Keys.Max());
    }

    public bool CheckCard(Card card)
    {
        return card != null && CheckCard(card.index);
    }

    /// <summary>
    /// Whether the card at index is earned: all its tools are open.
    /// </summary>
    public bool CheckCard(int index)
    {
        return playerCards.TryGetValue(index, out bool[] tools) && tools.All(open => open);
    }

    public bool CheckTools(Card card, int tool)
    {
        return playerCards.TryGetValue(card.index, out bool[] tools) && tool < tools.Length && tools[tool];
    }

    /// <summary>
    /// Opens one of the closed tools of the current world's card, chosen at random; nothing when all are open.
    /// </summary>
    public void OpenRandomTool()
    {
        int world = Singleton<AppManager>.I.CurrentWorldIndex;
        var card = GetCard(world);
        if (card?.tools == null)
            return;
        if (!playerCards.TryGetValue(world, out bool[] tools))
            playerCards[world] = tools = new bool[card.tools.Length];
        int[] closed = Enumerable.Range(0, tools.Length).Where(i => !tools[i]).ToArray();
        if (closed.Length > 0)
            tools[closed[Random.Range(0, closed.Length)]] = true;
    }
}
