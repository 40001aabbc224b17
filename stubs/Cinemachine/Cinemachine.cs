// Stand-in for the Cinemachine package: the free-look camera's lens settings and the brain, kept as data (no camera
// moves here).
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FarClipPlane;
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FarClipPlane = 5000f };
    }

    public class CinemachineBrain : MonoBehaviour { }
}
