/*
 * Drives a clickable board where the user types an arithmetic example and then its answer.
 * Clicking the board opens the example field, and OnExampleValueChanged limits typing to allowed
 * characters with at most one operator. The first Submit parses the example, stores its result and
 * opens the result field. A second Submit checks the answer. A right answer resets the board
 * through Init after a pause; a wrong one submits the example again for another try. Guest status,
 * Session.I.MaxTopicId and the session's digit capacity decide which operators and multipliers are
 * allowed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using Levels;

[RequireComponent(typeof(Collider))]
public class SchoolBoard : Clickable
{
    public TextMeshProUGUI startText;
    public TextMeshProUGUI startGuestText;
    public TMP_InputField exampleField;
    public TMP_InputField resultField;
    public TextMeshProUGUI equalSignText;
    public Color correctColor;
    public Color incorrectColor;
    public Color typingColor;
    /// <summary>
    /// Characters accepted in the example field; SetAllowedNumbers replaces this at Start.
    /// </summary>
    private string allowedChars = "01234+-";
    public static string availableNumbers = "0123456789";
    /// <summary>
    /// Order matters: ParseExampleString maps index 0, 1 and 2 to plus, minus and multiply.
    /// </summary>
    private static string availableActions = "+-*";
    /// <summary>
    /// Ordered list; SetMultiplicators takes a growing prefix of it as topics unlock.
    /// </summary>
    static ArrayList availableMultiplicators = new ArrayList { 2, 11, 12, 5, 6, 7, 9, 8, 4, 3 };
    private ArrayList allowedMultiplicators = new ArrayList();
    /// <summary>
    /// Maximum digit count of the second operand, and of the first operand in multiplication.
    /// </summary>
    private int capacity = 1;
    /// <summary>
    /// Correct answer to the submitted example, compared against the typed result.
    /// </summary>
    private int exampleResult;
    private bool animSubscribed;


    #region Init and Events

    public void Init()
    {
        // Hides the start text that does not apply; ToggleBoardWork then shows the one that does.
        if (Session.I != null && Session.I.IsGuest)
        {
            startText.gameObject.SetActive(false);
        }
        else
        {
            startGuestText.gameObject.SetActive(false);
        }

        exampleField.interactable = false;
        exampleField.readOnly = true;
        resultField.interactable = false;
        resultField.readOnly = true;
        SubscribeToAnimation(false);
        SetMultiplicators();
        ToggleBoardWork(true);
        equalSignText.gameObject.SetActive(false);
        // Returns the camera to the pre-game place, so the board reads as idle again.
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.PreGame);
        if (UIPrimeController.I != null)
        {
            UIPrimeController.I.schoolPanel.GoGeneric();
        }
    }

    public void SetAllowedNumbers(string numbersStr, int capacity)
    {
        // Below topic 53 only plus and minus can be typed; from topic 53 on, multiplication is
        // added.
        if (Session.I.MaxTopicId < 53)
        {
            allowedChars = numbersStr + "+-";
        }
        else
        {
            allowedChars = numbersStr + availableActions;
        }

        this.capacity = capacity;
    }

    public void OnExampleValueChanged(string val)
    {
        string exampleSchool = string.Empty;


        // Example: typing "12+3-4" leaves "12+34". The second operator is dropped but the digits
        // after it are kept. An operator typed first is dropped too.
        for (int i = 0; i < val.Length; i++)
        {
            string symbol = val[i].ToString();
            if (allowedChars.Contains(symbol))
            {
                bool addFlag = true;
                if (availableActions.Contains(symbol))
                {
                    if (exampleSchool.Length == 0)
                    {
                        addFlag = false;
                    }
                    else
                    {
                        for (int j = 0; j < availableActions.Length; j++)
                        {
                            if (exampleSchool.Contains(availableActions[j].ToString()))
                            {
                                addFlag = false;
                                break;
                            }
                        }
                    }
                }

                if (addFlag)
                    exampleSchool += symbol;
            }
            else
            {
                // Every disallowed character shows its own popup, so pasted text can queue
                // several.
                PopupController.I.Show(AppManager.GetLangString("wrong_school_example"));
            }
        }


        exampleField.text = exampleSchool;
    }

    public void OnResultValueChange(string val)
    {
        string result = string.Empty;

        for (int i = 0; i < val.Length; i++)
        {
            string symbol = val[i].ToString();
            // Keeps only digits, so a minus sign cannot be typed; this matches the parse rules,
            // which reject negative results.
            if (availableNumbers.Contains(symbol))
                result += symbol;
        }

        resultField.text = result;
    }

    public void Submit(TMP_InputField input, System.Action<bool> submitCallback = null)
    {
        SubscribeToAnimation(true);
        if (input.Equals(exampleField))
        {
            string expression = exampleField.text.Trim();
            var operands = expression.Split(availableActions.ToCharArray());

            bool isValid = operands.Length == 2 && operands[0].Length <= 4 && operands[1].Length <= capacity && operands[0].Length > 0 && operands[1].Length > 0;

            // On success the example field locks and the result field opens. On failure a popup
            // shows and the example field reopens empty.
            if (ParseExampleString(expression, out GameType gameType, out int firstValue, out int secondValue, out exampleResult))
            {
                input.interactable = false;
                input.readOnly = true;
                submitCallback?.Invoke(true);
                FinishedAnimating();

            }
            else
            {
                ReturnToEditing();
            }
        }
        else if (input.Equals(resultField))
        {
            string result = resultField.text.Trim();
            // An empty answer reopens the result field and reports false. Any non-empty answer
            // reports true, right or wrong.
            if (result.Length == 0)
            {
                PopupController.I.Show(AppManager.GetLangString("empty_school_answer"));
                submitCallback?.Invoke(false);
                ActivateInput(resultField);
            }
            else
            {
                // A non-numeric or overflowing answer counts as wrong.
                if (int.TryParse(result, out int answer) && answer == exampleResult)
                {
                    resultField.textComponent.color = correctColor;
                    StartCoroutine(EndExample());
                }
                else
                {
                    resultField.textComponent.color = incorrectColor;
                    StartCoroutine(RepeatExample());
                }

                submitCallback?.Invoke(true);
            }
        }
    }

    public void TypeResult()
    {
        UIPrimeController.I.schoolPanel.GoGame(resultField);
    }

    public void Answered(bool isCorrect)
    {
        resultField.textComponent.color = isCorrect ? correctColor : incorrectColor;
    }

    protected override void OnEnable() {
        base.OnEnable();
        SubscribeToAnimation(true);
    }

    protected override void OnDisable() {
        base.OnDisable();
        SubscribeToAnimation(false);
    }
    #endregion

    protected override void Clicked(Component[] components)
    {
        // Reacts only when the first clicked component is this board's transform.
        if (components == null || components[0] != transform)
            return;

        // Hides the start text, shows the cleared input fields and opens the example field for
        // typing.
        ToggleBoardWork(false);
        ActivateInput(exampleField);
    }


    private void Start()
    {
        exampleField.caretColor = typingColor;
        resultField.caretColor = typingColor;

        // Start allows all ten digits and the session's digit count before the first Init.
        SetAllowedNumbers(availableNumbers, Session.I.digits);
        Init();
    }

    private void SubscribeToAnimation(bool enabled)
    {
        animSubscribed = enabled;
    }

    private void ToggleBoardWork(bool isActivatable)
    {
        if (Session.I != null && Session.I.IsGuest)
        {
            startGuestText.gameObject.SetActive(isActivatable);
        }
        else
        {
            startText.gameObject.SetActive(isActivatable);
        }

        // The collider is on only while the board is idle, so clicks during entry are ignored.
        GetComponent<Collider>().enabled = isActivatable;

        exampleField.gameObject.SetActive(!isActivatable);
        exampleField.text = string.Empty;

        resultField.gameObject.SetActive(!isActivatable);
        resultField.text = string.Empty;
        resultField.textComponent.color = Color.black;
    }

    private void ReturnToEditing()
    {
        PopupController.I.Show(AppManager.GetLangString("wrong_school_example"));
        ToggleBoardWork(false);
        ActivateInput(exampleField);
    }

    private bool ParseExampleString(string exampleStr, out GameType gameType, out int number0, out int number1, out int result)
    {
        // Defaults to plus when no operator is present. Split then gives one part and the example
        // is rejected.
        int actionIndex = 0;
        bool isValid;

        // Takes the first operator found in availableActions order; typing allows only one
        // operator anyway.
        for (int i = 0; i < availableActions.Length; i++)
        {
            if (exampleStr.Contains(availableActions[i].ToString()))
            {
                actionIndex = i;
                break;
            }
        }

        string[] operands = exampleStr.Split(availableActions.ToCharArray());
        // Requires exactly one operator with digits on both sides; for example, "25+7" gives "25"
        // and "7".
        isValid = operands.Length == 2 && operands[0].Length > 0 && operands[1].Length > 0;

        gameType = GameType.Plus;
        result = 0;
        number0 = 0;
        number1 = 0;

        if (!isValid)
            return false;

        // The operands hold only digits, so parsing fails only on overflow, which leaves 0.
        int.TryParse(operands[0], out number0);
        int.TryParse(operands[1], out number1);

        switch (actionIndex)
        {
            case 0:
                gameType = GameType.Plus;
                result = number0 + number1;
                // Plus: the first operand has up to 4 digits and the second up to capacity. For
                // example, "1234+56" with capacity 2 gives 1290.
                isValid = operands[0].Length <= 4 && operands[1].Length <= capacity && result >= 0;
                break;
            case 1:
                gameType = GameType.Minus;
                result = number0 - number1;
                // Minus allows a 6-digit first operand but rejects negative results, so "5-7"
                // fails.
                isValid = operands[0].Length <= 6 && operands[1].Length <= capacity && result >= 0;
                break;
            case 2:
                gameType = GameType.Multiply;
                result = number0 * number1;
                // Multiply: the first operand is limited by capacity and the second must be an
                // allowed multiplicator. For example, 23*11 with 11 allowed gives 253.
                isValid = operands[0].Length <= capacity && allowedMultiplicators.Contains(number1);
                break;
        }


        return isValid;
    }

    private void SetMultiplicators()
    {
        if (Session.I != null)
        {
            if (Session.I.IsGuest)
            {
                // Guests get only the first multiplicator.
                allowedMultiplicators.AddRange(availableMultiplicators.GetRange(0, 1));
            }
            else
            {
                if (Session.I.MaxTopicId >= 53)
                {
                    // Each topic past 52 unlocks one more, capped at the list size. For example,
                    // topic 55 allows the first three: 2, 11 and 12.
                    allowedMultiplicators.AddRange(availableMultiplicators.GetRange(0, Mathf.Min(Session.I.MaxTopicId - 52, availableMultiplicators.Count)));
                }
            }
        }
    }

    /// <summary>
    /// Clears and focuses the field, points the school panel at it and moves the camera to the
    /// Settings place.
    /// </summary>
    private void ActivateInput(TMP_InputField inputField)
    {
        inputField.text = string.Empty;
        inputField.textComponent.color = typingColor;
        inputField.interactable = true;
        inputField.readOnly = false;
        inputField.Select();
        inputField.ActivateInputField();
        UIPrimeController.I.schoolPanel.GoGame(inputField);
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.Settings);
    }

    private void FinishedAnimating()
    {
        equalSignText.gameObject.SetActive(true);
        ActivateInput(resultField);
    }

    private IEnumerator EndExample()
    {
        // After a right answer: waits two seconds, plays the happy animation and resets the board.
        yield return new WaitForSeconds(2f);
        SorobanAnimator.I.Happy();
        Init();
    }

    private IEnumerator RepeatExample()
    {
        // After a wrong answer: waits, moves the camera closer, then submits the stored example
        // again. This reopens the result field empty for another try.
        yield return new WaitForSeconds(1f);
        SceneCamera.Instance.SetCameraPlace(SceneCameraPlace.GameActionCloseView);
        yield return new WaitForSeconds(0.5f);
        Submit(exampleField);
    }
}
