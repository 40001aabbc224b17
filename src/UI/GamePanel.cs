/*
 * In-game HUD showing progress toward the needed parts, a pause button and a key icon.
 */
using DG.Tweening;
using Platformer;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GamePanel : UIPanel
    {
        public GameObject timer;
        public Image partsIndicator;
        public Image keyImage;

        public HPUpdate hpUpdate;

        private void Start()
        {
            UpdateView();
        }

        public void UpdateView()
        {
            // The cast to float avoids integer division: 3 of 12 parts gives 0.25 instead of 0.
            partsIndicator.fillAmount =
                (float) Singleton<PlatformerSettings>.I.currentParts / Singleton<PlatformerSettings>.I.needParts;
        }

        public void ShowMenu()
        {
            Singleton<GameManager>.I.ShowPauseUI();
        }
        public void ShowKeyImage(bool flag)
        {
            // The key icon only reacts in the level named "Egypt"; elsewhere the call does
            // nothing.
            if (Singleton<AppManager>.I.currentLevelData.name == "Egypt")
            {
                if (flag)
                {
                    keyImage.gameObject.SetActive(true);
                    // Shakes the icon's scale for one second when the key appears.
                    keyImage.transform.DOShakeScale(1, 0.6f, 4, 15, true);
                }
                else
                {
                    keyImage.gameObject.SetActive(false);
                }
            }
        }
    }
}
