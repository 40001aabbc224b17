/*
 * A feedback form. Init clears the message and prefills the email from the session. Send checks
 * that the message is non-blank and then that the email is valid, marking each bad field red. If
 * both pass, it shows the loading panel and calls Session.SendFeedback. The reply comes back
 * through FeedbackResponse, which hides the loading panel and shows a popup.
 */
using TMPro;
using UnityEngine;

public class UIFeedbackPanel : MonoBehaviour
{
    public TMP_InputField message;
    public TMP_InputField email;

    private Color defaultMessagePlaceholderColor;
    private Color defaultEmailPlaceHolderColor;
    private Color defaultEmailColor;
    private bool defaultColorsRead;

    /// <summary>
    /// The default colours are read on the first Init only, before a failed send can turn a field
    /// red.
    /// </summary>
    public void Init()
    {
        if (!defaultColorsRead)
        {
            defaultMessagePlaceholderColor = message.placeholder.color;
            defaultEmailPlaceHolderColor = email.placeholder.color;
            defaultEmailColor = email.textComponent.color;
            defaultColorsRead = true;
        }

        message.text = string.Empty;
        // The email field starts from Session.I.CurrentEmail, so a signed-in user does not retype
        // it.
        email.text = Session.I.CurrentEmail;
    }

    public void Send()
    {
        bool canSend = false;

        // Trimming makes a message of only spaces or newlines count as empty.
        if (message.text.Trim().Equals(string.Empty))
        {
            canSend = false;
            message.placeholder.color = Color.red;
        }
        else
        {
            canSend = true;
            message.placeholder.color = defaultMessagePlaceholderColor;
        }

        // The email is checked only after the message passes. A blank message therefore never
        // triggers the wrong-format popup.
        if (canSend)
        {
            if (SorobanUtility.IsProperEmail(email.text))
            {
                canSend = true;
                email.textComponent.color = defaultEmailColor;
                email.placeholder.color = defaultEmailPlaceHolderColor;
            }
            else
            {
                Singleton<PopupController>.I.Show(AppManager.GetLangString("WrongLoginFormat"));
                canSend = false;
                email.textComponent.color = Color.red;
                email.placeholder.color = Color.red;
            }
        }

        if (!canSend)
            return;

        // The loading panel stays up until FeedbackResponse hides it.
        UIPrimeController.GoLoadingPanel(isLoading: true);
        Session.I.SendFeedback(email.text, message.text, FeedbackResponse);
    }

    private void FeedbackResponse(string callbackMessage)
    {
        UIPrimeController.GoLoadingPanel(isLoading: false);

        // A null reply means success. Any other string is shown as the error text for 5 seconds.
        if (callbackMessage == null)
        {
            Singleton<PopupController>.I.Show(AppManager.GetLangString("MessageSuccessfullySent"));
        }
        else
        {
            Singleton<PopupController>.I.Show(callbackMessage, 5f);
        }
    }
}
