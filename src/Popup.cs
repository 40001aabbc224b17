using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One look of the popup queue (PopupController.warningPanels, indexed by PopupType): a message
/// faded through its canvas group, and for the Buttons look a row of buttons with their actions.
/// </summary>
public class Popup : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI messageText;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Button[] buttons;

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void ChangeTransparency(float alpha)
    {
        canvasGroup.alpha = alpha;
    }

    public void SetText(string text)
    {
        messageText.text = text;
    }

    /// <summary>
    /// Shows one button per label of the item, each running the action at its index; the other
    /// buttons are hidden.
    /// </summary>
    public void SetElement(PopupItem item)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            bool used = item.buttons != null && i < item.buttons.Length;
            buttons[i].gameObject.SetActive(used);
            buttons[i].onClick.RemoveAllListeners();
            if (!used)
                continue;

            buttons[i].GetComponentInChildren<TextMeshProUGUI>().text = item.buttons[i];
            var action = item.buttonsCallback[i];
            buttons[i].onClick.AddListener(() => action());
        }
    }
}
