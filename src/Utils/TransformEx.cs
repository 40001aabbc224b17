/*
 * Transform extensions for parent offsets, clearing children and turning a position into a key
 * string.
 */
using UnityEngine;

namespace Utils
{
    internal static class TransformEx
    {
        public static Vector3 GetOffset(this Transform transform)
        {
            // World-space vector from this transform to its parent; a parent is required.
            return transform.parent.position - transform.position;
        }

        public static void DestroyChild(this Transform transform, string exludePatern = "")
        {
            // Walks backwards and detaches each child, so indices stay valid and the child leaves
            // the hierarchy even before a deferred Destroy runs.
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);

                if (!string.IsNullOrEmpty(exludePatern) && child.name.StartsWith(exludePatern)) continue;
                child.SetParent(null);
                // Destroy is not allowed in edit mode, so DestroyImmediate is used there.
                if (Application.isPlaying)
                {
                    Object.Destroy(child.gameObject);
                }
                else
                {
                    Object.DestroyImmediate(child.gameObject);
                }
            }
        }

        public static string GetPositionKey(this Transform transform)
        {
            var pos = transform.position;
            // E.g. (1.5, -2, 0) gives '1_50mm2_00m0_00', because separators and minus signs both
            // become 'm'.
            return $"{pos.x:F2}-{pos.y:F2}-{pos.z:F2}".Replace('-', 'm').Replace(',', '_').Replace('.', '_');
        }
    }
}
