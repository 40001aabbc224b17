/*
 * A yes/no dialog. Init stores two callbacks and sets the message and yes-button texts, falling
 * back to localized defaults for empty strings. OnYes or OnNo runs its callback, if any, and then
 * hides the panel.
 */
using UnityEngine;
using TMPro;
using System;

public class UIConfirmPanel : MonoBehaviour
{
    public TextMeshProUGUI messageText;
    public TextMeshProUGUI yesButtonText;
    public GameObject noButton;

    private Action yesCallback;
    private Action noCallback;

    public void Init(Action yesCallback, Action noCallback, string text = "", string yesButtonText = "")
    {
        if (string.IsNullOrEmpty(yesButtonText))
        {
            yesButtonText = Session.I.GetLanguageString("YesButtonText");
        }
        // The no button's visibility changes only when custom text is given, where it depends on a
        // no callback existing. With the default question it keeps whatever state it had before.
        if (string.IsNullOrEmpty(text))
        {
            text = Session.I.GetLanguageString("ConfirmationQuestionText");
        }
        else
            noButton.SetActive(noCallback != null);

        messageText.text = text;               
        this.yesButtonText.text = yesButtonText;
        this.yesCallback = yesCallback;
        this.noCallback = noCallback;
    }

    public void OnYes()
    {
        // The callback runs before the panel hides, so a callback that reopens this panel through
        // Init will be hidden straight away.
        yesCallback?.Invoke();
        gameObject.SetActive(false);
    }
    public void OnNo()
    {
        noCallback?.Invoke();
        gameObject.SetActive(false);
    }
}
