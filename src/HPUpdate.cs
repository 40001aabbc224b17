/*
 * Shows the player's health as text and shakes the label on each change, resetting its scale to
 * one when the shake ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HPUpdate : MonoBehaviour
{
    public Text hpText;

    public void SetHPText(int healthPoints)
    {
        // Zero health gets its own marker text instead of "x0".
        if (healthPoints == 0)
            hpText.text = "x x";
        else
            hpText.text = "x" + healthPoints;

        transform.DOShakeScale(1, 0.8f, 5, 15, true).OnComplete(() => transform.localScale = Vector3.one);
    }
}
