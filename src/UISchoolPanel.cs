/*
 * Switches the school scene between a generic panel and a game panel and handles answer
 * submission. GoGame stores the answer field, gives it to the numpad together with this panel as
 * the submit acceptor, and enables input. Enter, or the submit button, goes through the numpad.
 * OnSubmit passes the field to the scene's SchoolBoard, and an accepted answer turns input off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UISchoolPanel : Singleton<UISchoolPanel>, ISubmitAcceptor
{
    public GameObject feedbackButton;
    public UIFeedbackPanel feedbackPanel;
    public RectTransform genericPanel;
    public RectTransform gamePanel;
    public UINumpadInput numpadPanel;
    public RectTransform keyboardPanel;
    public Button submitBtn;
    private TMP_InputField typeInField;

    private void Update()
    {
        // Enter only counts while a game field is set and still interactable.
        if (typeInField != null &&
            typeInField.interactable)
        {
            if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnManualSubmit();
            }
        }
    }

    public void Init()
    {
        GoGeneric();
    }

    public void GoGeneric()
    {
        genericPanel.gameObject.SetActive (true);
        gamePanel.gameObject.SetActive (false);
    }
    public void GoGame(TMP_InputField inputField)
    {
        typeInField = inputField;
        genericPanel.gameObject.SetActive (false);
        gamePanel.gameObject.SetActive (true);
        numpadPanel.Init (inputField, this);
        ToggleInput(true);
    }

    public void OnSubmit()
    {
        // SchoolBoard is looked up on every submit; its callback decides whether input closes.
        FindObjectOfType<SchoolBoard>().Submit(typeInField, SubmitCallback);
    }

    public void FeedbackPanelActive (bool isActive)
    {
        feedbackPanel.gameObject.SetActive (isActive);
        // Init runs whether the panel is being shown or hidden.
        feedbackPanel.Init ();
    }

    public void OnGameQuit()
    {
    }

    public void OnQuit()
    {
        // Once the "Soroban" scene has loaded, OnLoaded opens the standard game list.
        GameHelper.SceneLoad("Soroban", OnLoaded);
    }

    private void OnLoaded(AsyncOperation param = null)
    {
        Singleton<GameSelection>.I.GoStandardGames ();
    }

    public void OnManualSubmit()
    {
        // Enter respects the button's state, so after an accepted answer it does nothing.
        if (submitBtn.IsInteractable())
        {
            numpadPanel.OnSubmit();
        }
    }

    private void ToggleInput(bool isOn)
    {
        submitBtn.interactable = isOn;
        numpadPanel.gameObject.SetActive(false);
        // Deactivating first means that enabling a keyboard that is already visible still runs its
        // disable and enable handlers.
        keyboardPanel.gameObject.SetActive(false);
        keyboardPanel.gameObject.SetActive(isOn);
    }

    private void SubmitCallback(bool isOk)
    {
        // A rejected answer leaves input on so the player can try again.
        if (isOk)
        {
            ToggleInput(false);
        }
    }
}
