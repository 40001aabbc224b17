/*
 * On Show, slides a CardView in from the left and the achievements strip up from below; Hide
 * reverses both before the panel actually hides. Init captures the resting positions and sizes on
 * the first Show, and every animation is measured from them. The UpdateView overloads forward a
 * Card or a CardResponse to the view.
 */
using Game;
using Saves;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI
{
    class CardsPanel : UIPanel
    {
        public float animTime = 0.5f;
        public CardView cardView;
        public RectTransform achievements;

        private Vector3 _initPos;
        private float _width;
        private Vector3 _initPosAchievements;
        private float _heightAchievements;
        /// <summary>
        /// Keeps Init to one run; a later Show starts off-screen and would otherwise record that
        /// position as rest.
        /// </summary>
        private bool _init = false;

        public override void Show()
        {
            base.Show();
            Init();
            staysOpen = true;
            // Starts one measured width left of rest, then eases back.
            cardView.transform.localPosition = _initPos + Vector3.left * _width;
            cardView.transform.DOLocalMoveX(_initPos.x, animTime).SetEase(Ease.InSine);
            achievements.transform.localPosition = _initPosAchievements + Vector3.down * _heightAchievements;
            achievements.transform.DOLocalMoveY(_initPosAchievements.y, animTime).SetEase(Ease.InSine);
            // Shows CardsManager's last card by default; ARCardsPanel replaces it through its own
            // UpdateView calls.
            UpdateView(Singleton<CardsManager>.I.GetLastCard());
            cardView.UpdateStatCard();
        }

        public void UpdateView(Game.Card card)
        {
            cardView.UpdateView(card);
        }

        public override void Hide()
        {
            // The closes flag makes repeated Hide calls do nothing while the exit slide runs.
            if (closes) return;
            closes = true;
            // Finishes the entry slides on the card and achievements so the exit starts from a
            // settled position.
            DOTween.Complete(cardView.transform);
            DOTween.Complete(achievements);
            cardView.transform.DOLocalMoveX(_initPos.x - _width, animTime).SetEase(Ease.OutSine).OnComplete(
                () =>
                {
                    // The base Hide runs only once the card has slid out.
                    base.Hide();
                });
            achievements.DOLocalMoveY(_initPosAchievements.y - _heightAchievements, animTime)
                .SetEase(Ease.OutSine);
        }

        internal void UpdateView(CardResponse cardResponse)
        {
            cardView.UpdateView(cardResponse);
        }

        private void Init()
        {
            if (_init) return;
            _init = true;

            _initPos = cardView.transform.localPosition;
            var rectTransform = cardView.GetComponent<RectTransform>();
            // Example: a width of 400 and an anchored x of 50 give a slide of 450 units.
            _width = rectTransform.rect.width + rectTransform.anchoredPosition.x;

            _initPosAchievements = achievements.localPosition;
            _heightAchievements = achievements.rect.height;
        }
    }
}
