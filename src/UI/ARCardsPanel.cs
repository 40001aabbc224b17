/*
 * Shows one card at a time from a combined list: cards fetched for the signed-in user come first,
 * followed by the cards held by CardsManager. Show picks the source, which is an empty list for
 * guests, the user API with a filter, or the PuzzleManager stat request. Every path ends in
 * CardStatCallback, which stores the list, recomputes the total and shows the starting card.
 * ChangeCard then steps through the list with a fade, and UpdateCard wraps the index and resolves
 * it to either the fetched array or a CardsManager card.
 */
using Game;
using DG.Tweening;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    class ARCardsPanel : UIPanel
    {
        public CardsPanel cardsPanel;
        public PuzzleManager puzzleManager;
        /// <summary>
        /// Index into the combined list: values below the fetched-card count select from _arCards,
        /// and higher values select from CardsManager.
        /// </summary>
        private int _currentCard;
        /// <summary>
        /// Length of the combined list, recomputed as CardsManager's count plus the fetched cards
        /// once they arrive.
        /// </summary>
        private int _maxCardsCount;
        private CardResponse[] _arCards;
        private RectTransform _animContent;
        /// <summary>
        /// The running fade; ChangeCard completes it before building another, so quick repeated
        /// presses never overlap.
        /// </summary>
        private Sequence _curentSequence;
        private CanvasGroup _canvasGroup;
        private int prevCardIndex;

        public override void Show()
        {
            base.Show();
            ShowCursor(true);
            _maxCardsCount = Singleton<CardsManager>.I.maxCardsCount;
            if (Session.I.IsGuest)
            {
                CardStatCallback(new CardResponse[] { });
            }
            else
            {
                if (Session.IsNewApi)
                {
                    Api.UserApi.GetCards(cardList =>
                    {
                        if (cardList != null)
                        {
                            // Keeps issued or processing cards; OrderBy on a bool puts false
                            // first, so cards that are not processing come before processing ones.
                            var cards = cardList.Where(r => r.Issued || r.processing).OrderBy(r => r.processing).ToArray();
                            CardStatCallback(cards);
                        }
                        else
                        {
                            CardStatCallback(new CardResponse[] { });
                        }
                    });
                }
                else
                    Singleton<PuzzleManager>.I.RequestStat(CardStatCallback);
            }
            // Only the faded path in ChangeCard uses the canvas group, so the guest path can reach
            // ChangeCard(0) before this line without it.
            _animContent = cardsPanel.GetComponent<RectTransform>();
            _canvasGroup = cardsPanel.GetComponent<CanvasGroup>();
        }

        private void CardStatCallback(CardResponse[] cards, bool needUpdate = false)
        {
            puzzleManager.allCards = cards.ToList();
            _arCards = cards;
            int fromIssuanceCount = cards.Length;
            // Example: 5 managed cards and 2 fetched give 7 entries, where indices 0–1 are fetched
            // and 2–6 are managed.
            _maxCardsCount = Singleton<CardsManager>.I.maxCardsCount + fromIssuanceCount;
            // Starts on the managed card for the current world, offset past the fetched cards;
            // without a GameManager the previous index is kept.
            if (Singleton<GameManager>.I != null) _currentCard = fromIssuanceCount + AppManager.I.CurrentWorldIndex;
            // Direction 0 shows the chosen card at once, with no fade.
            ChangeCard(0);
        }

        public void ChangeCard(int direction)
        {
            // Completing jumps the old sequence to its end and runs its callbacks, so the previous
            // swap lands before the new one starts.
            _curentSequence?.Complete();
            // Hides the info block for the transition; the parameterless UpdateInfo restores it
            // according to the card's kind.
            cardsPanel.cardView.UpdateInfo(true);
            if (direction != 0)
            {
                _canvasGroup.alpha = 1;
                _curentSequence = DOTween.Sequence();
                // The card is swapped at the midpoint while fully transparent: the view is cleared
                // first, then the next card is loaded.
                _curentSequence.Append(_canvasGroup.DOFade(0, 0.25f).OnComplete(() =>
                {
                    cardsPanel.cardView.UpdateView((Card)null);
                    UpdateCard(direction);
                })).Append(_canvasGroup.DOFade(1, 0.5f)).OnComplete(() =>
                {
                    cardsPanel.cardView.UpdateInfo();
                });
                // SetUpdate(true) runs the fade on unscaled time, so it still plays while the time
                // scale is zero.
                _curentSequence.SetUpdate(true).Play();
            }
            else
            {
                UpdateCard(direction);
                cardsPanel.cardView.UpdateInfo();
            }
        }

        private void UpdateCard(int direction)
        {
            // Wraps in both directions: with 7 entries, +1 from 6 gives 0 and -1 from 0 gives 6.
            var currentCard = _currentCard + direction;
            if (currentCard >= _maxCardsCount)
            {
                currentCard = 0;
            }

            if (currentCard < 0)
            {
                currentCard = _maxCardsCount - 1;
            }

            _currentCard = currentCard;
            var countCardsOffIssuance = _arCards?.Length ?? 0;
            // Example with 2 fetched cards: index 1 shows _arCards[1], and index 4 shows
            // CardsManager card 2.
            if (countCardsOffIssuance > 0 && _currentCard < countCardsOffIssuance)
            {
                cardsPanel.UpdateView(_arCards[_currentCard]);
            }
            else
            {
                cardsPanel.UpdateView(Singleton<CardsManager>.I.GetCard(_currentCard - countCardsOffIssuance));
            }
        }

        public void ShowMenu()
        {
            Singleton<UIPanelManager>.I.Show<MenuPanel>();
            Singleton<UIPanelManager>.I.Show<StartMenu>();
        }

        public void OpenAR()
        {
            var text = AppManager.GetLangString("ar_warning");
            Singleton<UIPanelManager>.I.Show<ConfirmPanel>().Init(text, () =>
            {
                // After confirmation, leaving AR calls Show again, which requests the cards anew.
                puzzleManager.exitARCallback = Show;
                puzzleManager.ToggleVuforia(true);
            }, null, false);
        }

        private void OnEnable()
        {
            ShowCursor(true);
            // Requests the game config each time the panel is enabled and stores it in
            // AssetsHelper.
            Singleton<AppManager>.I.UpdateGameGonfig(config =>
            {
                Utils.AssetsHelper.config = config;
            });
        }

        /// <summary>
        /// Clears only the index; the total and the card array stay until the next Show.
        /// </summary>
        public void Reset()
        {
            _currentCard = 0;
        }
    }
}
