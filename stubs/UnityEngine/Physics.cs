// Stand-in for UnityEngine's physics types: Collider, Rigidbody, RaycastHit and Physics.Raycast, which answers with
// what the host says is under the pointer (Physics.PointerHits). No simulation. Part of the engine stand-in (see
// README); not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Host: the colliders under the pointer, nearest first; a hit's point is where the ray passes the collider's depth.</summary>
        public static readonly List<Collider> PointerHits = new List<Collider>();

        /// <summary>The first live, enabled, active pointer hit on a layer of the mask; the ray itself is not traced.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            Collider c = PointerHits.FirstOrDefault(h => h != null && h.enabled && h.gameObject.activeInHierarchy && (layerMask & 1 << h.gameObject.layer) != 0);
            hitInfo = new RaycastHit { collider = c, point = c == null ? Vector3.zero : ray.origin + ray.direction * Vector3.Dot(c.transform.position - ray.origin, ray.direction) };
            return c != null;
        }
    }
}
