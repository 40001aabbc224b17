using UnityEngine;

namespace UI
{
    /// <summary>
    /// Empty component: the debug panel keeps a field of this type, and nothing reads it.
    /// </summary>
    public class BeadsAnimator : MonoBehaviour
    {
    }
}
