/*
 * Groups the olympic answer pad, ladder and in-game counter; the pad is exposed only as
 * INumpadInput, and OlympicStats initializes the ladder.
 */
using TMPro;
using UnityEngine;

public class UIOlympicPanel : MonoBehaviour
{
    public INumpadInput Numpad => numpadInput;
    [SerializeField] private UIOlympicInput numpadInput;
    [SerializeField] private UIOlympicLadder ladder;
    [SerializeField] private TextMeshProUGUI inGameCountText;

    public void OlympicStats()
    {
        ladder.Init();
    }

    public void ShowGameCount(int n)
    {
        inGameCountText.text = n.ToString();
    }
}
