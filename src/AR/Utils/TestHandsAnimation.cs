/*
 * Inspector-driven test harness. Run starts the AbacusAnimator with steps from leftNumber to
 * rightNumber for gameType, Stop halts it, and Next fires the left hand's end-of-move callback by
 * hand to advance a step.
 */
using UnityEngine;
namespace AR.Utils
{
    public class TestHandsAnimation : MonoBehaviour
    {
        public GameType gameType;
        public int leftNumber;
        public int rightNumber;

        AbacusAnimator abacusAnimator;

        public void Run()
        {
            abacusAnimator.Init(leftNumber,
                AbacusAnimationHelper.GetSteps(leftNumber, rightNumber, gameType));
        }

        public void Stop()
        {
            abacusAnimator.Stop();
        }
        private void OnEnable()
        {
            // The animator is found here, so Run and Next only work after this object has been
            // enabled.
            abacusAnimator = FindObjectOfType<AbacusAnimator>();
        }

        public void Next()
        {
            abacusAnimator.hands.leftHand.onEndMove?.Invoke(0, false);
        }
    }
}
