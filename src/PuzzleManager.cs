/*
 * Coordinates AR card puzzles. It finds cards by AR code, asks Session for the current card and
 * its texture, collects card statistics for a caller, and switches between AR mode and the normal
 * UI. Statistics pass through a chain of Session callbacks. RequestStat stores the callback and
 * clears stats, and AllCardsStudentCallback adds every card. CurrentCardForStatsCallback then
 * either finishes or fetches card info, and CardInfoForStatsCallback adds that info and fires the
 * stored callback. Which card fields are read depends on whether Session reports the old or the
 * new API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Levels;
using UI;
using Utils;
using Object = UnityEngine.Object;

public class PuzzleManager : Singleton<PuzzleManager>
{
    public ARManager arManager;
    public UnityEngine.GameObject enableButton;
    /// <summary>
    /// Cards from the last all-cards response; GetCard searches this list for codes outside the
    /// config range.
    /// </summary>
    public List<CardResponse> allCards = new List<CardResponse>();

    private List<CardResponse> stats = new List<CardResponse>();

    /// <summary>
    /// Quality level restored when leaving AR. It stays 3 until ToggleVuforia first saves the real
    /// level.
    /// </summary>
    private int _prevQuality = 3;
    private CardResponse currentCard;
    private UnityEngine.Transform frame;
    private CardResponse prevCard;
    private Action<CardResponse[], bool> statCallback;


    public void LoadAnimation(int numericValue)
    {
        arManager.LoadAnimation(numericValue);
    }

    public void UpdatePuzzle()
    {
        Session.I?.RequestCurrentCard(CurrentCardCallback);
    }

    public void UpdatePuzzle(CardResponse card)
    {
        // With the new API the card goes straight to a texture request. With the old API card info
        // is fetched first, and CardInfoCallback then requests the texture. A card with no id is
        // ignored and currentCard stays unchanged.
        if (Session.IsNewApi)
        {
            if (String.IsNullOrEmpty(card?.Id))
                return;

            currentCard = card;
            Session.I.RequestTexture(card.Icons, CardTextureCallback);
        }
        else
        {
            if (String.IsNullOrEmpty(card?._id))
                return;

            currentCard = card;
            Session.I.RequestCardInfo(card, CardInfoCallback);
        }
    }

    private void AllCardsStudentCallback(CardResponse[] cards)
    {
        if (cards != null && cards.Length > 0)
        {
            allCards = new List<CardResponse>(cards);
            UpdateStats(cards, true);
        }

        Session.I.RequestCurrentCard(CurrentCardForStatsCallback);
    }

    private void CardInfoCallback(CardResponse card)
    {
        Session.I.RequestTexture(card.icons, CardTextureCallback);
    }

    private void CardTextureCallback(UnityEngine.Texture2D texture2D)
    {
        return;
    }

    public CardResponse GetCard(int numericValue)
    {
        CardResponse result = null;
        // Codes 65 to 67 come from the local config's AR cards and also need CardsManager to
        // confirm the card. Every other code is looked up in allCards.
        if (numericValue is >= 65 and <= 67)
        {
            
            if (AssetsHelper.config != null)
            {
                var arCard = AssetsHelper.config.arCards.FirstOrDefault(arCard => arCard.ar_code == numericValue);
                if (arCard != null && CardsManager.I.CheckCard(arCard.index))
                {
                    result = new CardResponse
                    {
                        fromFirebase = true,
                        title = arCard.name,
                        ar_code = arCard.ar_code,
                        config = arCard
                    };
                }
            }
            
        }
        else
        {
            // The old API requires Issued to be true; the new API requires a non-empty
            // issued_teacher. Returns the first match, or null.
            result = allCards.FirstOrDefault(response => Session.IsOldApi ? response.ARCode == numericValue && response.Issued : response.ARCode == numericValue && !String.IsNullOrEmpty(response.issued_teacher));
        }

        return result;
    }

    public void OnExit()
    {
        GameHelper.SceneLoad("Soroban", OnLoaded);
    }

    public void SetActiveVuforiaButton(bool flag)
    {
        // The button shows only when AR is supported, the caller asks for it and the user is not a
        // guest.
        bool isActive = ARSupport && flag && !Session.I.IsGuest;
        enableButton.SetActive(isActive);
    }

    public void ToggleVuforia(bool flag)
    {
        if (!ARSupport)
            return;
        
        transform.parent = null;
        arManager.gameObject.SetActive(flag);
        // AR and the panel UI are exclusive. Entering AR hides UIPanelManager; leaving AR shows it
        // again and runs exitARCallback.
        bool uiPanelManagerFlag = !flag;
        if (UIPanelManager.I != null)
        {
            UIPanelManager.I.gameObject.SetActive(uiPanelManagerFlag);
        }

        if (uiPanelManagerFlag)
        {
            exitARCallback?.Invoke();
        }

        if (GameManager.I != null)

        {
            GameManager.I.SetPause(!flag);
        }

        // Entering AR saves the current quality level and forces level 3; leaving AR restores the
        // saved level.
        if (flag)
        {
            _prevQuality = UnityEngine.QualitySettings.GetQualityLevel();
            UnityEngine.QualitySettings.SetQualityLevel(3);
        }
        else
        {
            UnityEngine.QualitySettings.SetQualityLevel(_prevQuality);
        }

    }

    public bool ARSupport => false;

    public Action exitARCallback;

    public void RequestStat(Action<CardResponse[], bool> callback)
    {
        // Only one stats request is tracked: a new call replaces the callback and starts stats
        // from empty.
        statCallback = callback;
        stats.Clear();
        Session.I?.RequestAllCardsStudent(AllCardsStudentCallback);
    }

    private void CardInfoForStatsCallback(CardResponse card)
    {
        UpdateStats(new[] {card}, false, true);
    }

    private void CurrentCardForStatsCallback(CardResponse card)
    {
        if (String.IsNullOrEmpty(card?._id))
        {
            UpdateStats(null, false, true);
            return;
        }

        Session.I.RequestCardInfo(card, CardInfoForStatsCallback);
    }

    private void CurrentCardCallback(CardResponse card)
    {
        // Returns early for the same id and puzzle sum as prevCard, but only while no stats
        // callback is set.
        if (prevCard != null && prevCard._id == card._id && prevCard.puzzles.Sum() == card.puzzles.Sum() &&
            statCallback == null)
            return;

        currentCard = card;

        UpdatePuzzle(card);
    }

    private void OnLoaded(UnityEngine.AsyncOperation param)
    {
        Session.I.OnMainSceneLoaded();
    }

    private void UpdateStats([CanBeNull] CardResponse[] cards, bool isOpen, bool callback = false)
    {
        // Null entries are dropped before adding. A null array adds nothing but still lets the
        // callback fire with what has been collected so far.
        cards = cards?.Where(response => response != null).ToArray();
        if (stats == null) stats = new List<CardResponse>();

        if (cards != null)
            stats.AddRange(cards);

        if (callback)
        {
            statCallback?.Invoke(stats.ToArray(), true);
        }
    }

    private void Awake()
    {
        // Registers this object as the singleton instance in Awake, which Unity runs before any
        // Start.
        SetInstance(this);
    }

    private void Start()
    {
        SetActiveVuforiaButton(true);
        UIPrimeController.GoLoadingPanel(false);
        // Only the old API loads the current card at start.
        if (Session.IsOldApi)
            UpdatePuzzle();
    }
}
