// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, the event data, RaycastResult, EventTrigger and
// the handler interfaces. There is no screen geometry: what lies under the pointer is what the host puts in
// EventSystem.PointerHits. Part of the UI stand-in (see README); not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>Host: the objects under the pointer, front first (UI elements, as the graphic raycaster finds them).</summary>
        public static readonly List<GameObject> PointerHits = new List<GameObject>();

        /// <summary>The EventSystem enabled last.</summary>
        public static EventSystem current => enabledSystems.Count == 0 ? null : enabledSystems[enabledSystems.Count - 1];

        static IEnumerable<GameObject> Hits => PointerHits.Where(go => go != null && go.activeInHierarchy && go.GetComponent<Collider>()?.enabled != false);

        protected virtual void OnEnable() => enabledSystems.Add(this);
        protected virtual void OnDisable() => enabledSystems.Remove(this);

        public void SetSelectedGameObject(GameObject selected) { }

        /// <summary>Fills the results with the active objects of PointerHits whose collider (if any) is enabled, in their order.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(Hits.Select(go => new RaycastResult { gameObject = go }));
        }

        /// <summary>True when PointerHits holds an active object.</summary>
        public bool IsPointerOverGameObject() => Hits.Any();
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scrollDelta;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Scenes wire their drag and press handlers through it; the host calls those handlers directly.</summary>
    public class EventTrigger : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
