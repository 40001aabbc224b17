/*
 * Card in the level list: UpdateView fills it from a level config and its card, and Play starts
 * that level.
 */
using Game;
using Levels;
using UnityEngine;
using UnityEngine.UI;
using Saves;

namespace UI
{
    public class LevelItemView : CardView
    {
        public Button playButton;
        public Text playText;
        public Button soonButton;
        public Text soonButtonText;

        private LevelConfig _config;

        public void UpdateView(LevelConfig config, int index)
        {
            var card = Singleton<CardsManager>.I.GetCard(index);

            _config = config;
            // A null config means the slot has no level, so only the "soon" button shows.
            playButton.gameObject.SetActive(config != null);
            soonButton.gameObject.SetActive(config == null);

            if (config != null)
            {
                playText.text = AppManager.GetLanguageString(config.file_name, config.file_name);
            }

            if (soonButton.gameObject.activeSelf)
            {
                soonButtonText.text = AppManager.GetLangString("soon");
            }


            // The lock overlay shows while CheckCard rejects the card.
            cardLock.SetActive(!Singleton<CardsManager>.I.CheckCard(card));

            // Levels are playable up to the last saved world index; locked ones use sprite swap
            // instead of color tint.
            playButton.interactable = index <= SaveManager.currentSave.lastWorldIndex;
            playButton.transition = playButton.interactable ? Selectable.Transition.ColorTint : Selectable.Transition.SpriteSwap;

            if (card != null)
            {
                cardImage.sprite = card.sprite;
            }
        }

        public void Play()
        {
            // The "Egypt" level is started through StartMenu after storing its config; every other
            // level goes through LoadCloudLevel.
            if (_config.name == "Egypt")
            {
                Singleton<FirebaseHelper>.I.currentLevelConfig = _config;
                Singleton<UIPanelManager>.I.GetPanel<StartMenu>().Play();
                return;
            }

            Singleton<FirebaseHelper>.I.LoadCloudLevel(_config);
        }
    }
}
