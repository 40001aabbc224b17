/*
 * Pulses this object's TextMeshPro outline width between 0 and 0.12, once every 1.2 seconds.
 */
using TMPro;
using UnityEngine;

public class UIShadowAnimator : MonoBehaviour
{
    private TextMeshProUGUI text;
    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    
    private void Update()
    {
        text.outlineWidth = Mathf.PingPong(Time.time * 0.2f, 0.12f);
    }
}
