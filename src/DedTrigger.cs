/*
 * Clicking this object greets through SorobanAnimator, unless its queue is already playing.
 */
using UnityEngine;

public class DedTrigger : MonoBehaviour
{
    void OnMouseDown()
    {
        if (SorobanAnimator.I.PlayingQueue)
        {
            return;
        }
        SorobanAnimator.I.Hello();
    }
}
