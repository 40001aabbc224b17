/*
 * Groups the left and right Hand components. Most methods pass the same call to both hands, and
 * the class holds the shared speed, offsets and AbacusAnimator that each Hand reads while moving.
 * AnimationNameToFbxName turns a combined five-bead-plus-ones state name into the single clip name
 * that is actually used.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AR
{
    public class Hands : MonoBehaviour
    {
        /// <summary>
        /// Joins a top-bead five and a bottom change into one clip: plus_5_plus_3 becomes plus_8.
        /// </summary>
        public Dictionary<string, string> animationsFixDictionary = new Dictionary<string, string>
        {
            {"plus_5_plus_1", "plus_6"},
            {"plus_5_plus_2", "plus_7"},
            {"plus_5_plus_3", "plus_8"},
            {"plus_5_plus_4", "plus_9"},
            {"minus_5_minus_1", "minus_6"},
            {"minus_5_minus_2", "minus_7"},
            {"minus_5_minus_3", "minus_8"},
            {"minus_5_minus_4", "minus_9"}
        };

        public Hand leftHand;
        public Hand rightHand;
        /// <summary>
        /// Units per second for the hands' parent movement in Hand.Update.
        /// </summary>
        public float speed = 2;
        public AbacusAnimator abacusAnimator;
        public float horizontalOffset = 1;
        public float verticalOffset = 1;

        public string AnimationNameToFbxName(string handPrefix, string stateName)
        {
            // Replace removes every occurrence of the prefix. For example, ("l_hand_",
            // "l_hand_minus_5_minus_2") looks up "minus_5_minus_2" and returns "l_hand_minus_7". A
            // name with no entry is returned unchanged, prefix included.
            var newStateName = stateName.Replace(handPrefix, "");
            if (animationsFixDictionary.ContainsKey(newStateName))
                return handPrefix + animationsFixDictionary[newStateName];
            return stateName;
        }

        public void ForceMoveToTarget()
        {
            leftHand.ForceMoveToTarget();
            rightHand.ForceMoveToTarget();
        }

        public void Reset(System.Action<float, bool> action)
        {
            leftHand.Reset(action);
            rightHand.Reset(action);
        }

        public void ToStart()
        {
            leftHand.ToStart();
            rightHand.ToStart();
        }

        internal void Activate()
        {
            // Enabling the components resumes their Update, so the hands start gliding toward
            // their targets.
            leftHand.enabled = true;
            rightHand.enabled = true;
        }

        internal void Disable()
        {
            leftHand.enabled = false;
            rightHand.enabled = false;
        }

        public void ToRelativeParentPosition(Vector3 offset)
        { 
            leftHand.ToRelativeParentPosition(offset);
            rightHand.ToRelativeParentPosition(offset);
        }
    }
}
