/*
 * Drives a board that shows a number as text and takes typed answers through an input field,
 * switching the field on and off and tinting the number.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoardController : MonoBehaviour
{
    public TextMeshProUGUI numberText;
    public TMP_InputField inputField;
    Color defaultColor;

    private void Start()
    {
        // The default color is captured after the reset and before ResetColor, which would
        // otherwise apply an unset color.
        ResetBoard();
        defaultColor = numberText.color;
        ResetColor();
    }

    public void ActivateInput()
    {
        ActivateInput(true);
    }

    private void ActivateInput(bool isSelect)
    {
        inputField.readOnly = false;
        inputField.interactable = true;
        if (isSelect)
            inputField.Select();
        inputField.ActivateInputField();
    }

    public void DeactivateInput()
    {
        inputField.readOnly = true;
        inputField.interactable = false;
    }

    public void ResetBoard()
    {
        SetNumberString(string.Empty);
        TextChange(string.Empty);
    }

    public void ResetColor()
    {
        numberText.color = defaultColor;
    }

    public void SetNumberString(string numberStr)
    {
        inputField.text = string.Empty;
        numberText.text = numberStr;
    }

    public void FadeColor()
    {
        // Keeps the hue and lowers alpha to 0.1.
        SetColor(new Color(numberText.color.r, numberText.color.g, numberText.color.b, 0.1f));
    }

    public void SetColor(Color c)
    {
        numberText.color = c;
    }

    public void TextChange(string value)
    {
        // The caret is hidden while the field is empty and shows faintly once text is typed.
        inputField.caretColor = new Color32(101, 0, 0, value.Length > 0 ? (byte) 50 : (byte) 0);
    }
}
