/*
 * Animates a pair of hands that move an abacus through queued groups of steps. Init queues a first
 * group that takes the board from zero to the left number, alternating hands in it, then the
 * result's own steps, and starts a coroutine that wakes the hands and calls ProcessSteps.
 * ProcessSteps is also handed to hands.Reset as a callback; each call starts whichever hands may
 * move, applies their numbers to currentNumber and the lock controller, and removes those steps.
 * Once no group is left, the number is painted, stepsProcessingEnd fires and Stop resets
 * everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AR.Utils;
using UnityEngine;

namespace AR
{
    public class AbacusAnimator : MonoBehaviour
    {
        public float animationTimeScale = 1f;
        /// <summary>
        /// Queue of step groups; only the first list is consumed, and it is removed only after
        /// being found empty.
        /// </summary>
        private List<List<AbacusStep>> stepsCache = new List<List<AbacusStep>>();

        public Platformer.LockController lockController;
        public int currentNumber;
        public Hands hands;
        public GameObject[] hideObjects;
        public bool isARMode;
        public Action<int> stepProcessing;
        public Action stepsProcessingEnd;
        public float timeShowAbacusResult;

        /// <summary>
        /// Cleared during the one-second pause between groups, so ProcessSteps calls arriving then
        /// do nothing.
        /// </summary>
        private bool active;

        public void Init(int leftNumber, AbacusResult result)
        {
            active = true;
            stepsCache.Clear();
            currentNumber = 0;
            // By AbacusResult's convention the pair means start value 0 changed by leftNumber.
            var initialSteps = AbacusAnimationHelper.ListToResult(0, new List<int[]> {new[] {0, leftNumber}});
            stepsCache.Add(initialSteps);
            ProcessHands(initialSteps);

            stepsCache.Add(result.abacusSteps);
            // Empty groups are dropped, since each one would otherwise cost a one-second pause in
            // ProcessSteps.
            stepsCache = stepsCache.Where(list => list.Count > 0).ToList();
            hands.Reset(ProcessSteps);

            DoAnimation();
        }

        public void SetHandsActive(bool flag)
        {
            foreach (var go in hideObjects)
            {
                go.SetActive(flag);
            }
        }

        public void Stop()
        {
            Time.timeScale = 1;
            StopAllCoroutines();
            hands.ToStart();
            SetHandsActive(false);
            lockController.ResetAbacus();
            currentNumber = 0;
        }

        void DoAnimation()
        {
            StartCoroutine(DoAnimationCrt());
        }
        IEnumerator DoAnimationCrt()
        {
            SetHandsActive(true);
            
            hands.Activate();
            yield return new WaitForSeconds(1);
            
            // Applied only after the one-second wait, which therefore runs at the previous scale.
            Time.timeScale = animationTimeScale;
            ProcessSteps();
        }

        private void ProcessSteps(float delay = 0, bool isProcess = false)
        {
            if (!active)
                return;
            
            var steps = stepsCache.FirstOrDefault();
            
            if (steps == null || (!steps.Any() && !stepsCache.Any()))
            {
                // isProcess is true when reached from the recursive call below, right after a hand
                // was started, so the hands are not sent back.
                if(!isProcess) 
                    hands.ToStart();
                FinishIt(timeShowAbacusResult, 0.1f);
                return;
            }

            var step = steps.FirstOrDefault();

            // The current group is used up: it is dropped and the next group starts after one
            // second.
            if (step == null)
            {
                stepsCache.RemoveAt(0);
                active = false;
                MonoBehaviorEx.Invoke(this, () =>
                {
                    active = true;
                    ProcessSteps();
                }, 1);
                return;
            }

            var hand = step.rightHand ? hands.rightHand : hands.leftHand;
            var anotherHand = hand.Another();
            var handAction = AbacusAnimationHelper.GetHandAction(currentNumber, step);

            if (hand.animate)
                return;

            // Both hands may move only if the other hand's step allows it and the columns don't
            // cross; with the right hand at column 2, the left hand may start only on column 3 or
            // higher.
            if (anotherHand.animate)
            {
                if (anotherHand.handAction?.abacusStep.useTwoHands == false)
                    return;

                if (hand.handType == HandType.Left && handAction.column <= anotherHand.Column)
                    return;
                else if (hand.handType == HandType.Right && handAction.column >= anotherHand.Column)
                    return;
            }

            hand.handAction = handAction;

            if (stepProcessing != null) stepProcessing(step.number);

            currentNumber += step.number;

            lockController.SetNumber(currentNumber);

            hand.ToActionMove(handAction, delay, true);

            steps.RemoveAt(0);

            // Tries at once to start the other hand as well; the call stops when both are busy or
            // blocked.
            ProcessSteps(0, true);
        }

        private static void ProcessHands(IList<AbacusStep> steps)
        {
            for (var i = 0; i < steps.Count; i++)
            {
                // Even indices go to the left hand and odd ones to the right, so three steps give
                // left, right, left; a last step below 10 in size then moves to the right hand.
                steps[i].rightHand = i % 2 != 0;
                steps[i].useTwoHands = true;
            }

            if (steps.Count > 0 && Mathf.Abs(steps[steps.Count - 1].number) < 10)
            {
                steps[steps.Count - 1].rightHand = true;
            }
        }

        private void Start()
        {
            hands.Disable();
            hands.leftHand.transform.parent.localPosition += Vector3.back; 
            hands.rightHand.transform.parent.localPosition += Vector3.back;
            SetHandsActive(false);
        }

        void FinishIt(float showDelay, float resetDelay)
        {
            StartCoroutine(WaitAndGoBAckToBoard(showDelay, resetDelay));
        }

        IEnumerator WaitAndGoBAckToBoard(float showDelay, float resetDelay)
        {
            lockController.PaintNumber();
            // Reset here so the following waits run at normal speed.
            Time.timeScale = 1;
            yield return new WaitForSeconds(showDelay);

            if (stepsProcessingEnd != null)
                stepsProcessingEnd();

            yield return new WaitForSeconds(resetDelay);
            
            Stop();
        }
    }
}
