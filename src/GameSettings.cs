/*
 * Holds the current game configuration and mirrors each change into its UI texts, sprites and
 * buttons. Configured values include type, digit capacity, speed, action count, themes,
 * multipliers, show time, game time, game count and several toggles. Most properties route through
 * private Set or Update methods that clamp the value and refresh the matching UI, so the UI
 * handlers and PresetGame both go through the same checks. PresetGame either clears
 * homework-specific values or copies a homework response in, turning its action and speed values
 * back into indices of actionsArray and speedArray. Init shows only the panels that fit GameType,
 * and a language subscription refreshes localized texts while the object is enabled.
 */
using System;
using System.Collections.Generic;
using Api;
using Api.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SorobanUtility;

public class GameSettings : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI actionsValueText;
    [SerializeField]
    private TextMeshProUGUI speedValueText;
    [SerializeField]
    private TextMeshProUGUI capacityText;
    [SerializeField]
    private UISpeedProgressController uiSpeedCtrl;
    [SerializeField]
    private RectTransform multnumbersPanel;
    [SerializeField]
    private RectTransform guessNumbersPanel;
    [SerializeField]
    private RectTransform showTimePanel;
    [SerializeField]
    private RectTransform olympicPanel;
    [SerializeField]
    private Button[] multiplierButtons;
    [SerializeField]
    private Color activeColor = Color.black;
    [SerializeField]
    private TextMeshProUGUI multGameCountText;
    [SerializeField]
    private TextMeshProUGUI showTimeText;
    [SerializeField]
    private TextMeshProUGUI gameTimeText;
    [SerializeField]
    private TextMeshProUGUI topicNameText;
    [SerializeField]
    private SpriteRenderer[] calculateSprite;
    [SerializeField]
    private Sprite[] calculateTypes;
    [SerializeField]
    private GameObject themeSettingsTrigger;
    [SerializeField]
    private TextMeshProUGUI gameCountText;

    /// <summary>
    /// GenerateGlyphs draws two different characters from these three.
    /// </summary>
    public static readonly char[] glyphs = new char[] { '~', '^', '_' };

    private Capacity capacity = Capacity.One;
    private int[] topic;
    private int speedId;
    private int actionsId;
    private float showTime;
    private List<int> multiplierIds = new List<int>();
    /// <summary>
    /// Game durations in seconds, chosen by gameTimeId and shown in minutes.
    /// </summary>
    private float[] gameTimes = new float[] { 20f, 40f, 60f, 120f, 180f, 240f, 300f };
    private int gameTimeId;
    /// <summary>
    /// Index into calculateTypes. 2 is the value both reset methods and MultiplierChange return to.
    /// </summary>
    private int calculateId = 2;
    private bool randomNumbers;
    private bool oneString;
    private bool showGlyphs;
    /// <summary>
    /// SetMultipliers uses this to map position i of a homework topic array to a multiplier button
    /// index.
    /// </summary>
    public static readonly int[] workaroundMultIds = new int[] { 0, 9, 8, 3, 4, 5, 7, 6, 1, 2 };
    /// <summary>
    /// Guards against adding UpdateLanguage to Session.OnLanguageChange twice across repeated
    /// OnEnable calls.
    /// </summary>
    private bool langChangeSubscribed;
    private Button[] interactableButtons;
    public NewDataStat _newStat;
    public Homework homework;

    public GameType GameType { get; set; }
    public List<int> ThemeIds { get; } = new List<int>();
    public int SpeedId
    {
        get => speedId;
        set => UpdateSpeed(value);
    }
    public float SpeedValue { get; private set; }
    public int ActionsId
    {
        get => actionsId;
        set => UpdateActions(value);
    }
    public float AnswerTime { get; private set; }
    public bool IsRepeat { get; set; } = true;

    public Capacity Capacity
    {
        get => capacity;
        set
        {
            capacity = value;
            UpdateCapacityText();
        }
    }

    public int GamesToPlay { get; private set; } = 1;

    public string HWDateStr { get; private set; } = string.Empty;
    public int CalculateId
    {
        get => calculateId;
        set => UpdateCalculate(value);
    }

    public List<int> Multipliers { get; } = new List<int>();
    public float ShowTime
    {
        get => showTime;
        set => SetShowTime(value);
    }

    /// <summary>
    /// A positive AnswerTime from a homework overrides the chosen duration. For example, with
    /// AnswerTime 0 and gameTimeId 3, the result is 120 seconds.
    /// </summary>
    public float GameTime => AnswerTime > 0 ? AnswerTime : gameTimes[gameTimeId];
    public bool RandomNumbers { get => randomNumbers; set => SetRandom(value); }
    public bool OneString { get => oneString; set => SetOneString(value); }
    public bool ShowGlyphs { get => showGlyphs; set => SetShowGlyphs(value); }
    public string OptypeStr { get; set; }
    public string OpnumStr { get; set; }

    private void Start()
    {
        ResetPlusMinus();
        ResetMultiplication();
        ResetGuessNumber();
    }

    private void OnEnable()
    {
        if (_newStat == null)
        {
            _newStat = GameObject.FindGameObjectWithTag("NewStat")?.GetComponent<NewDataStat>();
        }

        if (!langChangeSubscribed)
        {
            Session.OnLanguageChange += UpdateLanguage;
            langChangeSubscribed = true;
        }
    }

    private void OnDisable()
    {
        if (langChangeSubscribed)
        {
            Session.OnLanguageChange -= UpdateLanguage;
            langChangeSubscribed = false;
        }
    }

    public void GenerateGlyphs(out char[] gameGlyphs)
    {
        gameGlyphs = new char[2];
        var availableGlyphs = new List<char>(glyphs);
        // Each pick is removed from the pool, so both glyphs differ. With three candidates and two
        // picks, one glyph is always left out.
        for (var i = 0; i < gameGlyphs.Length; i++)
        {
            var id = UnityEngine.Random.Range(0, availableGlyphs.Count);
            gameGlyphs[i] = availableGlyphs[id];
            availableGlyphs.RemoveAt(id);
        }
    }

    public void Init(bool editable = true)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Every optional panel is hidden first, and only those for the current GameType are turned
        // back on below.
        uiSpeedCtrl.transform.parent.gameObject.SetActive(false);
        actionsValueText.transform.parent.gameObject.SetActive(false);
        multnumbersPanel.gameObject.SetActive(false);
        showTimePanel.gameObject.SetActive(false);
        guessNumbersPanel.gameObject.SetActive(false);
        themeSettingsTrigger.gameObject.SetActive(false);
        olympicPanel.gameObject.SetActive(false);

        if (GameType == GameType.Multiply)
        {
            multnumbersPanel.gameObject.SetActive(true);
            showTimePanel.gameObject.SetActive(true);
            UpdateMultiplyNumbers();
        }
        else if (GameType == GameType.GuessNumber)
        {
            guessNumbersPanel.gameObject.SetActive(true);
            showTimePanel.gameObject.SetActive(true);
            if (Singleton<Session>.I.SettingsAvailable)
            {
                themeSettingsTrigger.gameObject.SetActive(true);
            }
        }
        else if (GameType == GameType.Olympic)
        {
            olympicPanel.gameObject.SetActive(true);
            actionsValueText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            uiSpeedCtrl.transform.parent.gameObject.SetActive(true);
            actionsValueText.transform.parent.gameObject.SetActive(true);
            if (Singleton<Session>.I != null && Singleton<Session>.I.SettingsAvailable)
            {
                themeSettingsTrigger.gameObject.SetActive(true);
            }
        }

        // The child buttons are cached on the first call, so buttons added later are not toggled.
        if (interactableButtons == null) interactableButtons = gameObject.GetComponentsInChildren<Button>();
        foreach (var button in interactableButtons)
        {
            // StartButton stays visible even when editable is false, so a game can still be
            // started from a locked preset.
            if (!button.name.Equals("StartButton"))
                button.gameObject.SetActive(editable);
        }
    }

    public void UpdateThemes(int[] preset)
    {
        ThemeIds.Clear();
        ThemeIds.AddRange(preset);
        // preset must hold at least one id, since its first entry selects the active theme.
        Singleton<UIThemesManager>.I.UpdateThemes(preset[0]);
    }

    public void ResetMultiplication()
    {
        multiplierIds.Clear();
        // Starts with multiplier button 0 selected. MultiplierChange never lets this list become
        // empty.
        multiplierIds.Add(0);
        UpdateMultipliers();
        Capacity = Capacity.One;
        showTime = 0f;
        showTimeText.text = ((int)showTime).ToString();
        gameTimeId = 0;
        // Shows minutes to two decimals, e.g. 20 / 60 → 0.33.
        gameTimeText.text = Math.Round(gameTimes[gameTimeId] / 60, 2).ToString();
        CalculateId = 2;
        UpdateGamesToPlay(1);
    }

    public void ResetPlusMinus()
    {
        OneString = false;
        if (Singleton<Session>.I != null)
            RandomNumbers = !Singleton<Session>.I.SettingsAvailable && !Singleton<Session>.I.IsGuest;
        ShowGlyphs = false;
        Capacity = Capacity.One;
        SpeedId = 0;
        // OneString is reset first, so this setter clamps against the full actions range rather
        // than the one-string cap.
        ActionsId = 0;
        CalculateId = 2;
        IsRepeat = true;
        GamesToPlay = 1;
        // ResetThemes reads the current GameType, so GameType should be set before this reset
        // runs.
        ResetThemes();
    }

    public void ResetGuessNumber()
    {
        Capacity = Capacity.One;
        ThemeIds.Clear();
        for (var i = 0; i <= 9; i++)
        {
            ThemeIds.Add(i);
        }
    }

    public void PresetGame(ManualHomeworkResponse homework)
    {
        if (homework == null)
        {
            HWDateStr = String.Empty;
            UpdateGamesToPlay(1);
            ShowTime = 0;
            AnswerTime = 0;
            return;
        }


        if (homework.gameType == GameType.Multiply)
        {
            // For multiplication, the homework topic array is read as one flag per multiplier
            // instead of as theme flags.
            SetMultipliers(homework.topic);
        }
        else
        {
            UpdateThemeIds(homework.gameType, homework.topic);
            UpdateTopicName(homework.topic, homework.gameType);
            // Looks up the homework's action count among actionsArray values. If no value matches,
            // the previous ActionsId is kept. The speed loop below works the same way.
            for (int i = 0; i < actionsArray.Length; i++)
            {
                if (actionsArray[i] == homework.actions)
                {
                    ActionsId = i;
                    break;
                }
            }
            for (int i = 0; i < speedArray.Length; i++)
            {
                if (speedArray[i] == homework.speed)
                {
                    SpeedId = i;
                    break;
                }
            }
        }
        topic = homework.topic;
        GameType = homework.gameType;
        Capacity = (Capacity)homework.digits;
        UpdateGamesToPlay(homework.game_count);
        CalculateId = homework.calculate;
        // An empty date gives an empty string. Otherwise the result is a localized label, a line
        // break and the date.
        HWDateStr = homework.date.Equals(String.Empty) ? String.Empty : AppManager.GetLangString("homework_for") + "\n" + homework.date;
        OptypeStr = homework.optype;
        OpnumStr = homework.opnum;
        IsRepeat = homework.repeat == 1;
        RandomNumbers = false;
        // OneString is set after ActionsId, so turning it on here caps the action index at 11 in
        // SetOneString.
        OneString = homework.oneString;
        ShowTime = homework.show_time;
        AnswerTime = homework.game_time;
    }

    internal void PresetNewGame(Homework homework)
    {
        this.homework = homework;
    }

    private void UpdateThemeIds(GameType gameType, int[] topic)
    {
        var themeIds = new List<int>();
        // Scans from the end, so themeIds[0] is the highest index flagged 1. For example, topic
        // {1,0,1} gives {2,0}. For PlusMinus, Plus and Minus, the topic must contain at least one
        // 1.
        for (var i = topic.Length - 1; i >= 0; i--)
        {
            if (topic[i] == 1)
            {
                themeIds.Add(i);
            }
        }

        if (gameType == GameType.PlusMinus)
            Singleton<Session>.I.MaxHomeworkId = themeIds[0];
        else if (gameType == GameType.Plus || gameType == GameType.Minus)
            Singleton<Session>.I.MaxHomeworkId = themeIds[0] + 12;
        else
            Singleton<Session>.I.MaxHomeworkId = 0;
        UpdateThemes(themeIds.ToArray());
    }

    public void UpdateActions(bool increase)
    {
        ActionsId += increase ? 1 : -1;
        Singleton<Session>.I.SetHomeworkId(GameType, String.Empty);
    }

    public void OnCapacityPress(int increment)
    {
        // Capacity is stepped on the raw field, then wrapped and the text updated by hand, so the
        // property setter is bypassed.
        capacity += increment;

        Capacity maxVal = Capacity.Four;

        if (Singleton<Session>.I.IsGuest)
        {
            switch (GameType)
            {
                case GameType.PlusMinus:
                case GameType.Multiply:
                    maxVal = Capacity.Two;
                    break;
                case GameType.Plus:
                case GameType.Minus:
                    maxVal = Capacity.One;
                    break;
            }
        }

        // Passing the limit wraps back to One instead of stopping. A guest in PlusMinus at Two who
        // presses +1 goes back to One.
        if (capacity > maxVal)
        {
            capacity = Capacity.One;
        }
        UpdateCapacityText();
        Debug.Log("Ты изменил разряд");
        _newStat?.GetData((int)Capacity);
    }

    public void OnSpeedChange(int id)
    {
        UpdateSpeed(id);
        Singleton<Session>.I.SetHomeworkId(GameType, String.Empty);
    }

    public void UpdateSpeed(bool increase)
    {
        speedId += increase ? 1 : -1;

        // Past the last entry, the index stays at the end and the value drops by 0.01 per press
        // while it is above 0.1. For example, 0.15 becomes 0.14.
        if (speedId > speedArray.Length - 1)
        {
            speedId = speedArray.Length - 1;
            if (SpeedValue > 0.1f) SpeedValue -= 0.01f;
        }
        else if (speedId < 0)
        {
            speedId = 0;
            SpeedValue = speedArray[speedId];
        }
        else
        {
            // While the value is below 0.3, stepping back into the array range raises it by 0.01
            // and pins the index to the last entry. It leaves fine-tuning gradually instead of
            // jumping to an array value.
            if (SpeedValue < 0.3f)
            {
                SpeedValue += 0.01f;
                speedId = speedArray.Length - 1;
            }
            else
            {
                SpeedValue = speedArray[speedId];
            }

            Debug.Log(SpeedValue);
            _newStat?.GetData(SpeedValue);
        }

        // Rounding to two decimals removes float drift from the 0.01 steps.
        SpeedValue = Mathf.Round(SpeedValue * 100) / 100;
        speedValueText.text = SpeedValue.ToString();
        uiSpeedCtrl.UpdateSpeedometer(speedId);
        Singleton<Session>.I.SetHomeworkId(GameType, String.Empty);
    }

    public void MultiplierChange(int multiplierId)
    {
        // A selected multiplier is deselected only if another remains, so at least one is always
        // selected.
        if (multiplierIds.Contains(multiplierId) && multiplierIds.Count > 1)
        {
            multiplierIds.Remove(multiplierId);
        }
        else if (!multiplierIds.Contains(multiplierId))
        {
            multiplierIds.Add(multiplierId);
        }
        UpdateMultipliers();
        CalculateId = 2;
    }

    public void SetMultipliers(int[] ids)
    {
        multiplierIds.Clear();
        for (var i = 0; i < ids.Length; i++)
        {
            // Only the first workaroundMultIds.Length entries of ids can be read. For example, a
            // nonzero entry at position 1 selects button 9.
            if (ids[i] != 0) multiplierIds.Add(workaroundMultIds[i]);
        }
        UpdateMultipliers();
    }

    public void UpdateMultGameCount(int change)
    {
        var newCount = GamesToPlay + change;
        // The count is kept within 1 to 9999.
        if (newCount < 1) newCount = 1;
        if (newCount > 9999) newCount = 9999;

        UpdateGamesToPlay(newCount);
    }

    private void UpdateGamesToPlay(int gamesNumber)
    {
        GamesToPlay = gamesNumber;
        var txt = GamesToPlay.ToString();
        multGameCountText.text = txt;
        gameCountText.text = txt;
        // Also pushes the count to the multiply panel when the UI controller exists.
        if (Singleton<UIPrimeController>.I != null) Singleton<UIPrimeController>.I.sorobanMultiplyPanel.UpdateGameCount(GamesToPlay);
    }

    private void ResetThemes()
    {
        ThemeIds.Clear();
        // When settings are available, or there is no Session, theme 0 is used. Guests get 3 for
        // PlusMinus, 0 for Plus or Minus, and none for other types. Other users get the last theme
        // for the type from TOPIC_SIZE.
        if (Singleton<Session>.I != null && !Singleton<Session>.I.SettingsAvailable)
        {
            if (Singleton<Session>.I.IsGuest)
            {
                switch (GameType)
                {
                    case GameType.PlusMinus:
                        ThemeIds.Add(3);
                        break;
                    case GameType.Plus:
                    case GameType.Minus:
                        ThemeIds.Add(0);
                        break;

                }
            }
            else ThemeIds.Add(TOPIC_SIZE[(int)GameType] - 1);
        }
        else ThemeIds.Add(0);
        OptypeStr = string.Empty;
        OpnumStr = string.Empty;
        Singleton<UIThemesManager>.I.ResetThemesAdditionalOptions();
    }

    public void UpdateShowTime(float change)
    {
        SetShowTime(showTime + change);
    }

    public void UpdateGameTime(int id)
    {
        gameTimeId += id;
        // The index is clamped into the gameTimes range instead of wrapping.
        if (gameTimeId < 0)
            gameTimeId = 0;
        if (gameTimeId >= gameTimes.Length)
            gameTimeId = gameTimes.Length - 1;
        gameTimeText.text = Math.Round(gameTimes[gameTimeId] / 60, 2).ToString();
    }

    private void UpdateLanguage()
    {
        UpdateCapacityText();
        // topic stays null until a homework preset sets it, and UpdateTopicName then leaves the
        // text unchanged.
        UpdateTopicName(topic, GameType);
    }
    private void SetRandom(bool value)
    {
        randomNumbers = value;
        Singleton<UIThemesManager>.I.UpdateRandomBtn(randomNumbers);
    }

    private void SetOneString(bool value)
    {
        oneString = value;
        Singleton<UIThemesManager>.I.UpdateOneStringBtn(oneString);

        // One-string mode allows at most action index 11.
        if (OneString && ActionsId > 11)
        {
            ActionsId = 11;
        }
    }
    private void SetShowGlyphs(bool value)
    {
        showGlyphs = value;
        Singleton<UIThemesManager>.I.UpdateShowGlyphsBtn(showGlyphs);
    }

    private void SetShowTime(float time)
    {
        showTime = time;
        if (showTime < 0) showTime = 0;
        // Clamped to 0–120 and shown without its fraction.
        if (showTime > 120) showTime = 120;
        showTimeText.text = ((int)showTime).ToString();
    }

    private void UpdateActions(int id)
    {
        actionsId = id;
        if (actionsId < 0) actionsId = 0;

        // The upper bound is 11 in one-string mode, else the last index of actionsArray. For
        // guests it is lowered per type, e.g. Plus with id 5 becomes 3.
        var maxVal = OneString ? 11 : actionsArray.Length - 1;

        if (Singleton<Session>.I != null && Singleton<Session>.I.IsGuest)
        {
            switch (GameType)
            {
                case GameType.PlusMinus:
                    maxVal = 1;
                    break;
                case GameType.Plus:
                case GameType.Minus:
                    maxVal = 3;
                    break;
            }
        }

        if (actionsId > maxVal) actionsId = maxVal;
        actionsValueText.text = actionsArray[actionsId].ToString();
    }

    private void UpdateSpeed(int id)
    {
        speedId = id;
        // id is not clamped here, so callers must pass an index inside speedArray.
        SpeedValue = speedArray[speedId];
        speedValueText.text = SpeedValue.ToString();
        uiSpeedCtrl.UpdateSpeedometer(speedId);
        _newStat?.GetData(SpeedValue);
    }

    private void UpdateCapacityText()
    {
        // The enum name is appended to the key, e.g. Capacity.Two reads "capacityTextTwo".
        capacityText.text = AppManager.GetLangString("capacityText" + capacity);
    }

    private void UpdateTopicName(int[] topic, GameType gameType)
    {
        if (topic == null || topic.Length == 0)
        {
            return;
        }
        topicNameText.text = SorobanUtility.GetTopicShortName(gameType, topic);
    }

    private void UpdateMultipliers()
    {
        foreach (var button in multiplierButtons)
            button.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;

        Multipliers.Clear();

        // Highlights each selected button and reads its label as the multiplier, so every label
        // must parse as an integer. Multipliers keep the selection order.
        foreach (var multiplierId in multiplierIds)
        {
            multiplierButtons[multiplierId].GetComponentInChildren<TextMeshProUGUI>().color = activeColor;
            Multipliers.Add(int.Parse(multiplierButtons[multiplierId].GetComponentInChildren<TextMeshProUGUI>().text));
        }
    }

    private void UpdateCalculate(int id)
    {
        calculateId = id;
        foreach (var sprite in calculateSprite)
            sprite.sprite = calculateTypes[calculateId];
    }

    private void UpdateMultiplyNumbers()
    {
        // During any homework, the buttons are left unchanged.
        if (Singleton<Session>.I.HomeworkType != HomeworkType.None) return;
        var maxTopic = Singleton<Session>.I.MaxTopicId - 53;
        if (Singleton<Session>.I.IsGuest || maxTopic < 0) maxTopic = 0;

        // Disables every button above index maxTopic. For example, MaxTopicId 55 gives maxTopic 2,
        // so buttons 3 and up are disabled. Guests keep only button 0.
        for (var i = maxTopic + 1; i < multiplierButtons.Length; i++)
            multiplierButtons[i].interactable = false;
    }
}
