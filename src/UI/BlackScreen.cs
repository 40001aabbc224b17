using DG.Tweening;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A black cover over the screen, faded in and out while the player is carried back after a fall.
    /// </summary>
    public class BlackScreen : UIPanel
    {
        public CanvasGroup canvasGroup;
        public float duration = 0.5f;

        /// <summary>
        /// Fades the screen to black (true) or back to the game (false) over duration seconds.
        /// </summary>
        public void ChangeColor(bool black)
        {
            gameObject.SetActive(true);
            canvasGroup.DOFade(black ? 1f : 0f, duration).OnComplete(() => gameObject.SetActive(black));
        }
    }
}
