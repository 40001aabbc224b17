/*
 * Fills one statistics row. Init first replaces the text of every TextMeshPro child with the
 * language string looked up by that child's object name, keeping the prefab text where the lookup
 * is empty. It then writes the given values into the assigned fields, so those fields show the
 * values rather than translations.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIStatSingleDateItem : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI dateTime;
    [SerializeField] public TextMeshProUGUI capacity;
    [SerializeField] public TextMeshProUGUI gameName;
    [SerializeField] public TextMeshProUGUI speed;
    [SerializeField] public TextMeshProUGUI theme;
    [SerializeField] public TextMeshProUGUI actions;
    [SerializeField] public Image calculate;
    [SerializeField] public Image result;

    public UIStatSingleDateItem Init(string dateStr, int capacity, string gameNameStr, float speed, string theme, int actions, Sprite calculate, Sprite result)
    {
        foreach (var textField in GetComponentsInChildren<TextMeshProUGUI>())
        {
            string translation = Session.I.GetLanguageString(textField.gameObject.name);
            if (!translation.Equals(string.Empty))
                textField.text = translation;
        }

        this.dateTime.text = dateStr;
        this.capacity.text = capacity.ToString();
        this.gameName.text = gameNameStr;
        // Speed is formatted with the current culture.
        this.speed.text = speed.ToString();
        // The theme arrives as a numeric string; int.Parse throws for anything else.
        this.theme.text = SorobanUtility.ThemeToString(int.Parse(theme));
        this.actions.text = actions.ToString();
        this.calculate.sprite = calculate;
        this.result.sprite = result;

        return this;
    }
}
