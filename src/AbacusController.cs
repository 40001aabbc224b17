/*
 * Treats a row of abacus columns as one multi-digit number, with column 0 holding the most
 * significant digit. Numbers go out to the columns as zero-padded strings from GetAbacusString,
 * one character per column. Clicks come back through NotifyDidgitChange, which reads every
 * column's digit into currentNumber. CheckAnswer compares that number with correctAnswer and
 * reports through onCheckAnswer. The painting methods color columns to mark a right answer or the
 * exact wrong beads. The remaining methods forward to the timer view, factor labels, mode image
 * and repeat labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using School;
using System.Linq;

public class AbacusController : MonoBehaviour
{
    public AbacusColumn[] abacusColumns;

    public TextMesh[] factorText;
    public Text displayText;
    public Image gameModeImage;
    public Sprite abacusSprite;
    public Sprite brainSprite;
    public Material defaultMat;
    public Material coloredMat;
    public Material errorMat;

    public TimerView timerView;

    [System.NonSerialized]
    public int currentNumber;
    [System.NonSerialized]
    public int correctAnswer;

    /// <summary>
    /// Вызывается в CheckAnswer() с результатом проверки ответа
    /// (например, когда пользователь выбрал кнопку ответа).
    /// </summary>
    public Action<bool> onCheckAnswer;

    [System.NonSerialized]
    public bool dragMode;
    public AbacusNew abacusHelper;

    [SerializeField]
    private GameObject rText;
    private GameObject rHomeworkText;
    string _currentNumberStr = string.Empty;

    public GameSettings settings;
    #region Unity lifecycle

    /// <summary>
    /// Columns start locked, and the knuckles then receive this controller so a click can reach
    /// CheckAnswer. The homework label is found through null-conditional access, so it stays null
    /// when the panel or its child is missing.
    /// </summary>
    void Start()
    {
        ToggleControllable(false);
        Init();
        rHomeworkText = Singleton<UIPrimeController>.I?.homeworkPanel?.Find("RText")?.gameObject;
    }

    #endregion Unity lifecycle

    #region Public methods

    /// <summary>
    /// Передаёт каждой косточке каждой колонки ссылку на абакус,
    /// чтобы через неё можно было обращаться к абакусу.
    /// </summary>
    private void Init()
    {
        foreach (var column in abacusColumns)
        {
            foreach (var knuckle in column.top2bottomItems)
            {
                knuckle.Init(this);
            }
        }
    }

    public void ToggleControllable(bool isControllable)
    {
        foreach (AbacusColumn column in abacusColumns)
        {
            column.ToggleControllable(isControllable);
        }

        // The AbacusNew singleton's object is shown only while the abacus accepts input.
        if (Singleton<AbacusNew>.I != null)
        {
            Singleton<AbacusNew>.I.gameObject.SetActive(isControllable);
        }
    }

    public void SetNumber(int number)
    {
        currentNumber = number;
        // The cached padded string is read by AnimateNumber and by the single-column
        // AnimateColumn.
        _currentNumberStr = GetAbacusString(number);
    }

    public void AnimateNumber(int number)
    {
        SetNumber(number);

        // Character i goes to column i: with three columns, 42 becomes "042" and the columns show
        // 0, 4 and 2. Digits are parsed one character at a time, so the number must be
        // non-negative.
        for (int i = 0; i < abacusColumns.Length; i++)
        {
            if (i < _currentNumberStr.Length)
            {
                AnimateColumn(int.Parse(_currentNumberStr[i].ToString()), i);
            }
            else
            {
                AnimateColumn(0, i);
            }
        }
    }

    public void ResetAbacus()
    {
        dragMode = false;
        currentNumber = 0;

        for (int i = 0; i < abacusColumns.Length; i++)
        {
            // Each column animates to zero and loses its color. The cached digit string is left as
            // it was.
            abacusColumns[i].AnimateDigit(0);
            abacusColumns[i].ClearPaint();
        }
    }

    public void AnimateColumn(int number, int index)
    {
        abacusColumns[index].AnimateDigit(number);
    }

    public void AnimateColumn(int column)
    {
        // Here column counts from the right, with 0 as the ones place. With three columns and
        // "042", column 0 reads '2' and drives column index 2. Positions past the string's length
        // get 0.
        int columnDigit = column < _currentNumberStr.Length ? int.Parse(_currentNumberStr[(_currentNumberStr.Length - 1) - column].ToString()) : 0;
        int columnIndex = (abacusColumns.Length - 1) - column;

        AnimateColumn(columnDigit, columnIndex);
    }

    public void SetFactor(int factor)
    {
        SetFactorString(string.Format("Х {0}", factor));
    }

    public void ClearPaint()
    {
        foreach (AbacusColumn column in abacusColumns)
        {
            column.ClearPaint();
        }
    }

    public void ClearFactor()
    {
        SetFactorString(string.Empty);
    }

    public void PaintNumber(bool wrong)
    {
        // Only the rightmost columns holding the unpadded number's digits get the highlight. For
        // 42 on three columns, columns 1 and 2 are colored and column 0 is reset to the default
        // material.
        string numberStr = this.currentNumber.ToString();

        for (int i = 0; i < this.abacusColumns.Length; i++)
        {
            if (i >= this.abacusColumns.Length - numberStr.Length)
            {
                this.abacusColumns[i].PaintDigit(wrong ? errorMat : coloredMat);
            }
            else
            {
                this.abacusColumns[i].PaintDigit(defaultMat);
            }
        }
    }

    public void PaintWrong(int correct, int result)
    {
        if (correct == result)
        {
            PaintNumber(false);
            return;
        }

        string correctStr = GetAbacusString(correct);

        string resultStr = GetAbacusString(result);

        // Both strings are padded to the column count, so position i is the same column in each. A
        // digit splits into an upper part (5 or 0) and a lower count from 0 to 4. A differing
        // upper part marks the upper bead, and a differing lower count marks knuckles min+1
        // through max. For correct 7 against result 3, upper 5 against 0 marks the upper bead, and
        // lower 2 against 3 marks knuckle 3.
        for (int i = 0; i < correctStr.Length; i++)
        {
            int correctDigit = int.Parse(correctStr[i].ToString());
            int digitCorrectTopKnuckle = correctDigit >= 5 ? 5 : 0;
            int digitMainPart = correctDigit - digitCorrectTopKnuckle;

            int resultDigit = int.Parse(resultStr[i].ToString());
            int digitResultTopKnuckle = resultDigit >= 5 ? 5 : 0;
            int digitResultMainPart = resultDigit - digitResultTopKnuckle;
            AbacusColumn currentColumn = abacusColumns[i];
            currentColumn.ClearPaint();

            if (digitCorrectTopKnuckle != digitResultTopKnuckle)
            {
                currentColumn.PaintKnuckle(0, errorMat);
            }

            if (digitMainPart != digitResultMainPart)
            {
                int min = Mathf.Min(digitMainPart, digitResultMainPart);
                int max = Mathf.Max(digitMainPart, digitResultMainPart);

                for (int j = min + 1; j <= max; j++)
                {
                    currentColumn.PaintKnuckle(j, errorMat);
                }
            }
        }
    }


    public void ToggleKnuckles(bool isVisible)
    {
        for (int i = 0; i < abacusColumns.Length; i++)
        {
            abacusColumns[i].gameObject.SetActive(isVisible);
        }
    }

    public void NotifyDidgitChange()
    {
        string numberStr = string.Empty;

        for (int i = 0; i < abacusColumns.Length; i++)
        {
            numberStr += abacusColumns[i].currentDigit;
        }

        // Digits 0, 4 and 2 give "042" and then 42. All zeros trim to an empty string, which maps
        // to 0 instead of being parsed.
        string numberStrTrim = numberStr.TrimStart('0');
        currentNumber = numberStrTrim.Length == 0 ? 0 : int.Parse(numberStrTrim);
    }

    public void SetNumberString(string text)
    {
        displayText.text = text;
    }

    public void SetSeqTimer(float value)
    {
        timerView.SetSeqTime(value);
    }

    public void CheckAnswer()
    {
        onCheckAnswer?.Invoke(this.currentNumber == this.correctAnswer);
    }

    public void AnimateCurrentNumber()
    {
        AnimateNumber(currentNumber);
    }

    public void HideTimer()
    {
        timerView.Hide();
    }

    public void SetMode(bool eabacus)
    {
        this.gameModeImage.sprite = eabacus ? this.abacusSprite : this.brainSprite;
        this.settings.CalculateId = eabacus ? 0 : 1; // 0 - abacus; 1 - brain
    }

    /// <summary>
    /// Устанавливает, показ и скорость, таймера.
    /// </summary>
    public void SetTime(float currentValue, int maxValue)
    {
        timerView.SetTime(currentValue, maxValue);
    }

    public void Pause(bool pause)
    {
        timerView.Pause(pause);
    }

    public void HideMode()
    {
        this.gameModeImage.transform.parent.gameObject.SetActive(false);
    }

    public void Fix()
    {
        abacusHelper.FixAbacus(true);
    }

    public void PaintLastColumn(Material material)
    {
        // The last column holds the ones digit, and Paint colors all five of its beads.
        abacusColumns.Last().Paint(material);
    }

    public void SetRepeat(bool flag)
    {
        rText.SetActive(flag);
        if (rHomeworkText != null)
            rHomeworkText.SetActive(flag);
    }

    #endregion Public methods

    #region Private methods

    private void SetFactorString(string factorStr)
    {
        foreach (TextMesh text in factorText)
        {
            text.text = factorStr;
        }
    }

    private string GetAbacusString(int number)
    {
        string numberStr = number.ToString();
        // When the number has as many digits as there are columns or more, no zeros are added and
        // the string can be longer than the row.
        int addZerosAmount = abacusColumns.Length - numberStr.Length;

        string zeros = string.Empty;
        for (int i = 0; i < addZerosAmount; i++)
        {
            zeros += "0";
        }
        numberStr = zeros + numberStr;
        return numberStr;
    }

    #endregion Private methods
}
