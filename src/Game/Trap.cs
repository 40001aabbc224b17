/*
 * Trap trigger. When the player enters, it flags the player as trapped, zeroes the on-screen axis,
 * spawns particles at the trap, turns off input and, two seconds later, shows TrapPanel. Start
 * caches the AxisInputUI from the mobile input, which must exist before the player can enter.
 */
using SimpleInputNamespace;
using AR.Utils;
using UI;
using UnityEngine;
namespace Game
{
    public class Trap : MonoBehaviour
    {
        public GameObject particlesPrefab;
        public Renderer trapRenderer;
        public Vector3 particlesScale = Vector3.one / 2;
        public bool _secondTime;
        public AxisInputUI axisInputUI;

        void Start()
        {
            axisInputUI = Singleton<GameManager>.I.mobileInput.gameObject.GetComponentInChildren<AxisInputUI>();

        }
        
        public void Disable()
        {
            if (transform != null)
            {
                Utils.TransformEx.DestroyChild(transform, "");
            }
        }


        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                Singleton<GameManager>.I.player.inTrap = true;
                // Zeroing the axis stops movement that the on-screen stick is still holding.
                axisInputUI.axis.value = 0f;
                var go = Instantiate(particlesPrefab, transform);
                go.transform.localScale =particlesScale;
                // The particles are raised 0.01 units in local space and 0.01 more in world space.
                // Resetting the rotation keeps them upright however the trap is turned.
                go.transform.localPosition = Vector3.zero + Vector3.up * 0.01f;
                go.transform.position = go.transform.position + Vector3.up * 0.01f;
                go.transform.rotation = Quaternion.identity;
                Singleton<GameManager>.I.SetInputActive(false, true);
                // The delay runs on this trap's coroutine, so deactivating or destroying the trap
                // before it ends means the panel never shows.
                this.Invoke(() =>  Singleton<UIPanelManager>.I.Show<TrapPanel>().Init(this, true), 2f);
            }
        }
    }
}
