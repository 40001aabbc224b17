/*
 * Lists the player's cards while the panel is enabled. Each enable clears the list and requests
 * cards from the new UserApi or, on the old API, from PuzzleManager. The callback then rebuilds
 * one UICardItem per card under cardsContent. While enabled, the panel also listens for language
 * changes and refreshes the button and every item's text.
 */
using System.Linq;
using System.Collections.Generic;
using Api;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using Utils;

namespace UI
{
    public class UICardStatPanel : MonoBehaviour
    {
        public RectTransform cardsContent;
        public UICardItem itemCardPrefab;
        public TextMeshProUGUI enableButtonText;

        private CardResponse[] cachedCards;

        public void CloseStatPanel()
        {
            SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame);
        }

        /// <summary>
        /// Matches the subscription in OnEnable, so the static event no longer reaches a disabled
        /// panel.
        /// </summary>
        void OnDisable()
        {
            Session.OnLanguageChange -= UpdateLocalization;
        }

        public void ShowStatPanel()
        {
            SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameActionOverallView);
        }

        void AddCardItem(CardResponse cardResponse)
        {
            Instantiate(itemCardPrefab, cardsContent).Init(cardResponse);
        }

        /// <summary>
        /// The single-argument call in UpdateView resolves to this overload, because C# prefers a
        /// candidate that needs no default parameter filled. A null reply leaves the list as it is.
        /// Otherwise only issued or processing cards are shown, with cards not in processing first,
        /// since false sorts before true.
        /// </summary>
        private void CardStatCallback([CanBeNull] CardResponse[] cards)
        {
            if (cards == null)
                return;
            cachedCards = cards;
            ClearList();
            List<CardResponse> cardsToView = cards.Where(response => response.Issued || response.processing).OrderBy(response => response.processing).ToList();

            CardResponse currentCard = cardsToView.FirstOrDefault(response => response.processing);
            
            foreach (var response in cardsToView)
            {
                AddCardItem(response);
            }
        }

        /// <summary>
        /// Duplicates by _id are dropped, keeping the first, and issued cards are listed before the
        /// rest.
        /// </summary>
        private void CardStatCallback(CardResponse[] cards, bool updateIcon = true)
        {
            cachedCards = cards;
            ClearList();
            foreach (var response in cards.DistinctBy(response => response._id).OrderBy(response => !response.Issued).ToList())
            {
                AddCardItem(response);
            }
        }

        private void ClearList()
        {
            for (int i = cardsContent.childCount - 1; i >= 0; i--)
            {
                Destroy(cardsContent.GetChild(i).gameObject);
            }
        }

        void OnEnable()
        {
            Session.OnLanguageChange += UpdateLocalization;
            ClearList();
            UpdateView();
        }

        private void UpdateView()
        {
            enableButtonText.text = Singleton<Session>.I?.GetLanguageString("Enable");
            if (Session.IsNewApi)
            {
                // A null list from GetCards becomes a null array, which the callback ignores.
                Api.UserApi.GetCards(list => CardStatCallback(list?.ToArray()));
            }
            else
            {
                Singleton<PuzzleManager>.I.RequestStat(CardStatCallback);
            }
            
        }

        private void UpdateLocalization()
        {
            enableButtonText.text = AppManager.GetLangString("Enable");
            foreach (var badgeItem in cardsContent.GetComponentsInChildren<UICardItem>())
            {
                badgeItem.UpdateLang();
            }
        }
    }
}
