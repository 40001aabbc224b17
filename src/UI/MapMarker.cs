/*
 * Positions and rotates one map icon over its background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MapMarker : MonoBehaviour
    {
        public Image icon;
        public Image bg;
        public RectTransform rect;

        public void UpdateView(Sprite sprite, Sprite bgSprite, Vector2 position, Vector3 eulerAngles, float scale = 1)
        {
            transform.localScale = Vector3.one * scale;
            icon.sprite = sprite;
            bg.sprite = bgSprite;
            rect.anchoredPosition = position;
            rect.localEulerAngles = eulerAngles;
            // Counter-rotates the icon so it stays upright while the marker turns.
            icon.transform.localEulerAngles = -eulerAngles;
            // Converts the sprite pivot from pixels to the 0–1 range: pivot (50, 0) on a 100×100
            // sprite gives (0.5, 0).
            bg.rectTransform.pivot = bgSprite.pivot / new Vector2(bgSprite.rect.width, bgSprite.rect.height);
            bg.rectTransform.anchoredPosition = Vector2.zero;
        }
    }
}
