// Stand-in for UnityEngine.UI's layout components (LayoutGroup, VerticalLayoutGroup, GridLayoutGroup, CanvasScaler,
// AspectRatioFitter) and UnityEngine.RectOffset: settings kept as data, no layout is computed.
// Part of the UI stand-in (see README); not Unity's code.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public int constraintCount = 2;
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, FitInParent, EnvelopeParent }

        public AspectMode aspectMode;
        public float aspectRatio = 1f;
    }
}
