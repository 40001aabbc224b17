// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image and RawImage. Plain data holders
// (colour, sprite, fill, text are kept; nothing is drawn). Part of the UI stand-in (see README); not Unity's code.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled }
        public enum FillMethod { Radial360 }

        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;

        /// <summary>Kept between 0 and 1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
}
