/*
 * Shakes the map button with DOTween on a repeating timer. It stops itself after eleven shakes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlarmButtons : MonoBehaviour
{
    [SerializeField] private float duration = 0.7f;
    [SerializeField] private Button mapButton;
    public int i = 0;

    public void RepitMapAlert()
    {
        i = 0;
        // The first shake comes after 0.1 s, then one every duration plus 0.1 s, so each shake
        // ends before the next starts.
        InvokeRepeating("MapAlert", 0.1f, duration + 0.1f);
    }

    private void MapAlert()
    {
        mapButton.transform.DOShakeScale(duration, 0.8f, 5, 15, true);
        i++;
        if (i > 10)
        {
            // With no argument, CancelInvoke stops every invoke on this component.
            CancelInvoke();
            i = 0;
        }
    }
}
