/*
 * Drives one animated hand: each frame its parent glides toward a target position while the
 * Animator crossfades to a clip named from the current HandAction. ToActionMove waits for the
 * delay, then PlayAction works out the target from the action's column and side, builds the clip
 * name and plays it. The abacus column animates partway through the clip, and EndMove runs at its
 * end, sending the parent back to the start and optionally raising onEndMove. Start must run
 * before any action plays, because it sets the column spacing, the Animator and the clip-name
 * prefix.
 */
using UnityEngine;
using System;
using System.Linq;
using AR.Utils;
namespace AR
{
    public class Hand : MonoBehaviour
    {
        public Hands hands;
        public bool animate;
        public HandType handType;
        public HandAction handAction;
        public AnimationClip[] animationClips;
        public Action<float, bool> onEndMove;
        
        
        private Animator animator;
        private string currentStateName;
        private string handPrefix;
        private bool isEndMoveEvent;
        private bool isFirst;
        private Vector3 parentTarget;
        private Vector3 startPosition;
        private float offsetColumn;

        
        /// <summary>
        /// Gives -1 while the hand has no action or is not animating, so callers can tell an idle
        /// hand from one on column 0.
        /// </summary>
        public int Column => handAction != null && animate ? handAction.column : -1;
        
        /// <summary>
        /// Reads the opposite hand from the shared Hands object.
        /// </summary>
        public Hand Another()
        {
            return handType == HandType.Right ? hands.leftHand : hands.rightHand;
        }

        public void ForceMoveToTarget()
        {
            transform.parent.localPosition = parentTarget;
        }
        
        /// <summary>
        /// Replaces every earlier subscriber with the one action, so repeated resets never stack
        /// duplicate callbacks.
        /// </summary>
        public void Reset(Action<float, bool> action)
        {
            onEndMove = null;
            onEndMove += action;
            isFirst = false;
        }

        /// <summary>
        /// The delay runs as a coroutine on this hand, so ToStart's StopAllCoroutines cancels a
        /// move that has not started yet.
        /// </summary>
        public void ToActionMove(HandAction action, float delay = 0f, bool isEndMoveEvent = true)
        {
            this.isEndMoveEvent = isEndMoveEvent;
            animate = true;
            handAction = action;
            this.Invoke(() =>
            {
                // isFirst is never set true, so the initial pose is skipped and
                // PlayAction runs directly.
                if (isFirst) PlayInitialPose();
                else PlayAction();
                isFirst = false;
            }, delay);
        }
        
        public void ToStart()
        {
            // Cancels any pending delayed move, column animation or EndMove before switching to
            // the final pose.
            StopAllCoroutines();
            PlayFinalPose();
            animate = false;
        }
        
        
        public void ToRelativeParentPosition(Vector3 offset)
        {
            transform.parent.localPosition += offset;
        }

        /// <summary>
        /// Sending the parent back to startPosition makes Update glide the hand home after every
        /// move.
        /// </summary>
        private void EndMove()
        {
            animate = false;

            parentTarget = startPosition;

            if (isEndMoveEvent)
                onEndMove(0, false);
        }

        private void Update()
        {
            // Moves at hands.speed units per second, so a new target is reached gradually;
            // ForceMoveToTarget snaps to it instead.
            transform.parent.localPosition = Vector3.MoveTowards(transform.parent.localPosition, parentTarget,
                Time.deltaTime * hands.speed);
        }

        private void PlayInitialPose()
        {
            Play(handPrefix + "initial_pose", PlayAction);
        }

        private void PlayAction()
        {
            // Right hand: column 2 with a spacing of 0.1 gives -0.2 on x. Left hand on 5 columns:
            // column 2 gives (5-1-2)*0.1 = +0.2 on x.
            Vector3 abacusOffset;
            if (handAction.isRight) abacusOffset = offsetColumn * handAction.column * -1 * Vector3.right;
            else
                abacusOffset = offsetColumn * (hands.abacusAnimator.lockController.abacusColumns.Length - 1 -
                                               handAction.column) * Vector3.right;
            
            // The horizontal offset moves a right hand's target left and a left hand's target
            // right, and the vertical offset lifts both.
            parentTarget =
                startPosition + abacusOffset + (handAction.isRight ? -1 : 1) * Vector3.right * hands.horizontalOffset +
                hands.verticalOffset * Vector3.up;
            
            if (handAction == null) return;
            var stateName = handPrefix;
            var bottomAction = handAction.bottom > 0 ? "plus_" : "minus_";
            var topAction = handAction.top > 0 ? "plus_" : "minus_";
            if (handAction.top != 0)
                stateName += topAction + "5_";
            if (handAction.bottom != 0)
            {
                var number = handAction.newBottomNumber;
                // For a negative bottom change the clip index counts from the other end:
                // newBottomNumber 1 plays minus_3.
                if (handAction.bottom < 0)
                    number = 4 - number;
                stateName += bottomAction + number;
            }

            // Trim drops the trailing underscore of a top-only name, so "r_hand_plus_5_" becomes
            // "r_hand_plus_5". With top 1, bottom 2 and newBottomNumber 3, "r_hand_plus_5_plus_3"
            // is mapped to "r_hand_plus_8".
            stateName = hands.AnimationNameToFbxName(handPrefix, stateName.Trim('_'));
            Play(stateName, EndMove, true);
        }

        private void PlayFinalPose()
        {
            // Skips replaying the final pose when it is already playing, but still resets the
            // target.
            if (currentStateName != null && !currentStateName.Contains("final_pose"))
                Play(handPrefix + "final_pose", () => { animate = false; });

            parentTarget = startPosition;
        }

        private void Play(string stateName, Action action = null, bool abacusAnimation = false)
        {
            currentStateName = stateName;
            animator.CrossFade(stateName, 0.2f);
            // First throws InvalidOperationException when no clip has this name, so every state
            // name played needs a matching entry in animationClips.
            var clip = animationClips.First(clip => clip.name == stateName);
            // The column animates 40% of the way through the clip (length / 2.5), and the callback
            // runs when the clip ends.
            if (abacusAnimation)
                this.Invoke(
                    () => { hands.abacusAnimator.lockController.AnimateColumn(handAction.column); }, clip.length / 2.5f);
            if (action != null)
                this.Invoke(action, clip.length);
        }


        private void Start()
        {
            var lockController = hands.abacusAnimator.lockController;
            // Column spacing is the distance between the first items of columns 0 and 1, so the
            // abacus needs at least two columns.
            offsetColumn = Vector3.Distance(lockController.abacusColumns[1].top2bottomItems[0].transform.position,
                lockController.abacusColumns[0].top2bottomItems[0].transform.position);
            animator = GetComponent<Animator>();
            parentTarget = startPosition = Vector3.zero;
            // Gives "r_hand_" or "l_hand_", the prefix of every clip and state name.
            handPrefix = (handType == HandType.Right ? "r_" : "l_") + "hand_";
        }
    }
}
