// Stand-in for Unity UI Extensions' HorizontalScrollSnap (namespace UnityEngine.UI.Extensions): pages are the
// children of its ScrollRect's content; no snapping is animated. Part of the UI stand-in (see README).
namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour
    {
        /// <summary>Adds a page: the object goes under the ScrollRect's content (or this object if it has none).</summary>
        public void AddChild(GameObject page)
        {
            RectTransform content = GetComponent<ScrollRect>().content;
            page.transform.SetParent(content != null ? content : transform, false);
        }
    }
}
