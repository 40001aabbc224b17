using TMPro;
using UnityEngine;

/// <summary>
/// One row of the kept statistics: a speed with its right and all answers.
/// </summary>
public class ItemView : MonoBehaviour
{
    public TextMeshProUGUI speedText;
    public TextMeshProUGUI rightText;
    public TextMeshProUGUI allText;

    public void UpdateView(float speed, float right, float all)
    {
        speedText.text = speed.ToString();
        rightText.text = right.ToString();
        allText.text = all.ToString();
    }
}
