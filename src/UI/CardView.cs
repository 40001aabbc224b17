/*
 * Renders one card: its image or lock, its tool icons, and the beads and enemies totals from the
 * save. A Card is drawn directly. A CardResponse first has its icon requested from Session, and
 * the callback wraps it in a Card marked as Quavivex and passes it back to the same UpdateView.
 * _currentCard records what is on screen, so the info toggle and the stat texts follow it.
 */
using Game;
using Saves;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CardView : MonoBehaviour
    {
        public Image cardImage;
        public Sprite emptySprite;
        public Image[] icons;
        public Text nameText;
        public Text cardProgressText;
        public GameObject cardLock;
        public GameObject toolsLock;
        public Image achievementsImage;
        public GameObject info;
        public GameObject iconsContent;

        [SerializeField] private Text textBeads;
        [SerializeField] private Text textEnemies;

        private Card _currentCard;
        /// <summary>
        /// Compared against incoming sprite replies in RequestSpriteCallback.
        /// </summary>
        private CardResponse _currentQuavivexCard;

        public void UpdateView(Card card)
        {
            nameText?.gameObject.SetActive(false);
            cardProgressText?.gameObject.SetActive(false);
            if (cardLock != null)
            {
                cardLock.SetActive(card == null);
            }

            if (toolsLock != null)
            {
                // Tools are locked for a missing card, for a world beyond lastWorldIndex, and for
                // any card from Quavivex.
                if (card == null || card.index > SaveManager.currentSave.lastWorldIndex || card.fromQuavivex)
                {
                    toolsLock.SetActive(true);
                }
                else
                {
                    toolsLock.SetActive(false);
                }

                iconsContent.SetActive(!toolsLock.activeSelf);
                achievementsImage.enabled = iconsContent.activeSelf;
            }

            // A null card clears the current card and hides the image; the stats texts are left
            // as they are.
            if (card == null)
            {
                _currentCard = null;
                cardImage.gameObject.SetActive(false);
                return;
            }
            // Set when the Quavivex progress branch has already chosen the image and lock state,
            // so the later lock and image steps are skipped.
            bool finished = false;
            if (nameText != null)
            {
                if(card.fromQuavivex)
                {
                    nameText.gameObject.SetActive(true);
                    nameText.text = card.name;
                    // Both values are null when the card has no response; the branch below is then
                    // skipped.
                    var progress = card.quavivexCard?.NonZeroCount;
                    var puzzles = card.quavivexCard?.Puzzles;
                    if(puzzles != null)
                    {
                        finished = true;
                        // For a Quavivex card with puzzles, a progress count such as "4/6"
                        // replaces the image, and the count is hidden once progress reaches 6.
                        cardProgressText.gameObject.SetActive(puzzles != null && progress < 6);
                        cardImage.gameObject.SetActive(false);
                        cardLock?.SetActive(true);
                        // The denominator is the number of puzzles in the response.
                        cardProgressText.text = $"{progress}/{puzzles.Length}";
                    }
                }
                else
                {
                    cardProgressText.gameObject.SetActive(false);
                    nameText.gameObject.SetActive(false);
                }
            }

            _currentCard = card;
            cardImage.sprite = card.sprite;
            // For other cards the lock follows CardsManager.CheckCard, and the image shows only
            // when a lock object exists and is hidden.
            if (cardLock != null && !finished)
                cardLock.SetActive(!CardsManager.I.CheckCard(card));
            if (!finished)
                cardImage.gameObject.SetActive(cardLock != null && !cardLock.activeSelf);


            // Each tool slot shows its atlas sprite when CheckTools passes and a dark tinted empty
            // sprite otherwise; slots past the tool count are hidden. Requires at least as many
            // icons as tools.
            if (card.tools != null)
            {
                for (int i = 0; i < card.tools.Length; i++)
                {
                    icons[i].gameObject.SetActive(true);
                    if (CardsManager.I.CheckTools(card, i))
                    {
                        icons[i].sprite = card.iconsAtlas.GetSprite(card.tools[i]);
                        icons[i].color = Color.white;
                    }
                    else
                    {
                        icons[i].sprite = emptySprite;
                        icons[i].color = new Color32(40, 60, 58, 255);
                    }
                }

                for (int i = card.tools.Length; i < icons.Length; i++)
                {
                    icons[i].gameObject.SetActive(false);
                }
            }
            UpdateStatCard();
        }


        internal void UpdateInfo()
        {
            // No card, or a Quavivex card, hides the info block.
            UpdateInfo(_currentCard == null || _currentCard.fromQuavivex);
        }

        /// <summary>
        /// True hides the info block; ChangeCard passes true to hide it during a transition.
        /// </summary>
        public void UpdateInfo(bool fromQuavivex)
        {
            if (info != null)
                info.SetActive(!fromQuavivex);
        }

        public void UpdateStatCard()
        {
            // When the card's level is the one currently loaded and PlatformerSettings exists, the
            // live totals replace the saved ones; with no save, both texts read 0.
            LevelSave levelSave = SaveManager.currentSave.GetLevelForCard(_currentCard);
            if (levelSave != null)
            {
                if (PlatformerSettings.I != null && levelSave.name == AppManager.I.currentLevelData.name)
                {
                    textBeads.text = PlatformerSettings.I.totalBeads.ToString();
                    textEnemies.text = PlatformerSettings.I.totalKillEnemy.ToString();
                }
                else
                {
                    textBeads.text = levelSave.totalBeads.ToString();
                    textEnemies.text = levelSave.totalKillEnemy.ToString();
                }
            }
            else
            {
                textBeads.text = "0";
                textEnemies.text = "0";
            }
        }

        internal void UpdateView(CardResponse card)
        {
            _currentQuavivexCard = card;
            // The card is drawn from RequestSpriteCallback, not here.
            Session.I.RequestSprite(card.Icons, -1, RequestSpriteCallback, card);
        }

        private void RequestSpriteCallback(CardResponse card, Sprite sprite)
        {
            // Compares Icons with the latest request, so a reply for a card the user has moved
            // past is dropped.
            if(_currentQuavivexCard?.Icons == card.Icons)
            {
                // The name is a localized string looked up by ARCode, with the title passed along.
                UpdateView(new Card()
                {
                    name = AppManager.GetCardLanguageString(card.ARCode, card.title),
                    sprite = sprite,
                    fromQuavivex = true,
                    quavivexCard = card
                });
            }
        }
    }
}
