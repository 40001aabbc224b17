/*
 * The UI for the guess-number game. The panel switches between a generic panel and a game panel.
 * Input comes from an INumpadInput, which gets this panel as its ISubmitAcceptor. A submit locks
 * the input, passes the text to GuessNumber.OnSubmitAnswer, and starts ReturnToStart, which
 * reopens the field after half a second. OnGameQuit stops that coroutine and goes back to the
 * generic view.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;

public class UIGuessNumberPanel : MonoBehaviour, ISubmitAcceptor
{
    [SerializeField] private RectTransform genericPanel;
    [SerializeField] private RectTransform gamePanel;
    [SerializeField] private Button homeworkBtn;
    [SerializeField] private Button statBtn;
    [SerializeField] private TMP_InputField answerInput;

    [SerializeField] private Image timerBGImage;
    [SerializeField] private Image timerImage;

    private INumpadInput numpadInput;
    private Coroutine returnCrt;

    /// <summary>
    /// Return and keypad Enter submit only while the answer field is interactable.
    /// </summary>
    private void Update()
    {
        if (answerInput.interactable)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnManualSubmit();
            }
        }
    }

    public void Init(INumpadInput defaultNumpad)
    {
        // This must be set before GoGenericPanel, which hides numpadInput.MyObject.
        numpadInput = defaultNumpad;

        GoGenericPanel();
        timerBGImage.gameObject.SetActive(false);
        timerImage.fillAmount = 0f;
        answerInput.text = string.Empty;
        answerInput.textComponent.color = Color.black;
        // The field stays read-only and non-interactable until OnGameStart, so key presses in
        // Update are ignored before a game starts.
        answerInput.readOnly = true;
        answerInput.interactable = false;

        // The homework button needs settings to be available and a non-guest user. The stats
        // button needs settings only.
        homeworkBtn.gameObject.SetActive(Session.I.SettingsAvailable && !Session.I.IsGuest);
        statBtn.gameObject.SetActive(Session.I.SettingsAvailable);
    }

    public void OnQuit()
    {
        Singleton<GameSelection>.I.GoStandardGames();
        Singleton<GameTypeIndicator>.I.ResetIndicator();
    }

    public void ShowRightAnswer()
    {
        answerInput.textComponent.color = Color.green;
    }

    public void ShowWrongAnswer()
    {
        answerInput.textComponent.color = Color.red;
    }

    public void SetTimer(float value)
    {
        timerImage.fillAmount = value;
    }

    public void OnGameStart(INumpadInput numpadInput)
    {
        this.numpadInput = numpadInput;

        timerBGImage.gameObject.SetActive(true);
        answerInput.textComponent.color = Color.black;

        Singleton<UIPrimeController>.I.ShowARPanel(false);

        genericPanel.gameObject.SetActive(false);
        gamePanel.gameObject.SetActive(true);
        // The numpad is bound to the answer field with this panel as the acceptor, before the
        // field becomes interactable.
        this.numpadInput.Init(answerInput, this);

        answerInput.interactable = true;
        answerInput.readOnly = false;
        answerInput.Select();
        answerInput.ActivateInputField();
    }

    public void OnGameQuit()
    {
        // This stops a pending ReturnToStart, which would otherwise make the field interactable
        // again after quitting.
        if (returnCrt != null)
        {
            StopCoroutine(returnCrt);
        }
        
        Singleton<UIPrimeController>.I.GoTimerPanel(isActive: false);
        timerBGImage.gameObject.SetActive(false);

        Singleton<GuessNumber>.I.OnGameQuit();
        answerInput.interactable = false;
        GoGenericPanel();
    }

    public void OnManualAnswerUpdate()
    {
        answerInput.text = answerInput.text.Trim();
    }

    public void OnManualSubmit()
    {
        // The numpad submits only while it accepts input. That check also stops a second submit
        // during the half-second return delay.
        if (numpadInput.IsInteractable)
        {
            numpadInput.OnSubmit();
        }

        // An empty field stays editable, so the player can still type.
        if (answerInput.text.Length > 0)
        {
            answerInput.interactable = false;
        }
    }

    public void OnSubmit()
    {
        // The numpad stays locked until ReturnToStart unlocks it.
        numpadInput.IsInteractable = false;

        Singleton<GuessNumber>.I.OnSubmitAnswer(answerInput.text);
        // The handle is kept so that OnGameQuit can cancel the return.
        returnCrt = StartCoroutine(ReturnToStart());
    }

    IEnumerator ReturnToStart()
    {
        // Real-time is not used here, so the half-second pause keeps the answer and its colour on
        // screen subject to timeScale, before the field is cleared.
        yield return new WaitForSeconds(0.5f);

        answerInput.text = string.Empty;
        answerInput.textComponent.color = Color.black;
        numpadInput.IsInteractable = true;
        answerInput.interactable = true;
        answerInput.readOnly = false;
        answerInput.Select();
        answerInput.ActivateInputField();
    }

    private void GoGenericPanel()
    {
        genericPanel.gameObject.SetActive(true);
        Singleton<UIPrimeController>.I.ShowARPanel(true);
        gamePanel.gameObject.SetActive(false);
        // Leaving the game view always hides the numpad object.
        numpadInput.MyObject.SetActive(false);
    }
}
