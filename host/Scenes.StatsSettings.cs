using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Localization;

/// <summary>
/// Statistics and settings: the statistics panel (rows per day, pie chart, day view) with the statistics keeper, the
/// feedback form, the settings/message/language panel, the popups and the skip button every scene reaches, a hint;
/// in the Soroban scene the teacher's hello, a tree and the themes gear.
/// </summary>
public static partial class Scenes
{
    static partial void DressStatsSettingsPanels(UIPrimeController prime)
    {
        Transform app = prime.transform.parent, school = prime.transform;
        NewDataStat stat = NewStat(app);
        StatPanel(prime.sorobanStatPanel, stat);

        UIFeedbackPanel feedback = prime.feedbackPanel;
        feedback.message = TmpInput("Message", feedback.transform);
        feedback.email = TmpInput("Email", feedback.transform);
        LocButton("Send", feedback.transform, "send");
        LocButton("Close", feedback.transform, "close");

        PublicPanel(school);

        Canvas popups = Canvas("Popups", app);
        Set(popups.gameObject.AddComponent<PopupController>(), "warningPanels",
            new[] { Popup("Popup", popups.transform, 0), Popup("PopupButtons", popups.transform, 2), Popup("PopupClassic", popups.transform, 0) });
        Canvas skip = Canvas("SkipAnimation", app);
        LocButton("Skip", skip.transform, "skip");
        popups.gameObject.AddComponent<UISkipAnimation>().skipCanvas = skip;

        var hint = Node("Hint", prime.gameTypePanel.transform).AddComponent<UIHint>();
        hint.hint = Localized("HintText", hint.transform, "hint_game_choice").rectTransform;
    }

    static partial void SorobanStatsSettings(Transform root)
    {
        SorobanAnimator teacher = root.GetComponentInChildren<SorobanAnimator>(true);
        teacher.gameObject.AddComponent<DedTrigger>();
        teacher.gameObject.AddComponent<Collider>();
        var tree = Node("Tree", root, false);
        tree.AddComponent<ParticleSystem>();
        tree.AddComponent<Collider>();
        tree.AddComponent<TreeTrigger>();
        var gear = Node("ThemesGear", root, false);
        gear.AddComponent<Collider>();
        gear.AddComponent<MeshRenderer>();
        gear.AddComponent<ThemesGear>();
    }

    /// <summary>The statistics keeper (found by its tag), with its save and load parts, kept with the app.</summary>
    static NewDataStat NewStat(Transform app)
    {
        GameObject go = Node("NewStat", app, false);
        go.tag = "NewStat";
        var stat = go.AddComponent<NewDataStat>();
        stat._listKeys = new System.Collections.Generic.List<string>();
        stat._session = app.GetComponent<Session>();
        stat._session._newStat = stat;
        stat._loadData = go.AddComponent<LoadData>();
        stat._saveData = go.AddComponent<SaveData>();
        stat._loadData._newStat = stat._saveData._newStat = stat;
        stat._saveData._listInGameFloat = new float[4].ToList();
        stat._saveData._listDayFloat = new float[2].ToList();
        return stat;
    }

    static void StatPanel(UIStatPanel panel, NewDataStat stat)
    {
        Transform t = panel.transform;
        panel._newStat = stat;
        Set(panel, "headerText", Localized("StatHeaderText", t, "StatHeaderText"));
        var list = Add<ScrollRect>("List", t);
        Set(panel, "userView", list);
        Set(panel, "content", Node("Content", list.transform).GetComponent<RectTransform>());
        Set(panel, "pieChart", Add<UIPieChart>("PieChart", t));
        Set(panel, "pieChartButton", LocButton("PieChartButton", t, "stat_chart").GetComponent<RectTransform>());
        LocButton("DayView", t, "stat_day");
        LocButton("Close", t, "close");
        Set(panel, "itemDatePrefab", Prefab(() =>
        {
            var day = Add<UIStatDateItem>("Day");
            day.date = Tmp("Date", day.transform);
            GameType[] types = { GameType.PlusMinus, GameType.Plus, GameType.Minus, GameType.Multiply, GameType.GuessNumber };
            day.byType = types.Select(type => new StatDateItem
            {
                key = type,
                numbers = Enumerable.Range(0, 3).Select(i => Tmp(type + "." + i, day.transform)).ToArray(),
            }).ToArray();
            return day;
        }).gameObject);

        var display = Add<UIDisplayData>("StatForDay", t);
        Set(panel, "StatForDay", display.gameObject);
        panel._uIDisplayData = display;
        display._newStat = display.gameObject.AddComponent<UIChooseButton>()._newStat = stat;
        display.headerText = Tmp("DayHeader", display.transform);
        Set(display, "_unionText", Hidden(Label("Union", display.transform, "of")));
        Localized("AbacusTitle", display.transform, "Eabacus");
        display._parentAbacus = Node("Abacus", display.transform).transform;
        Localized("MindTitle", display.transform, "Brain");
        display._parentMind = Node("Mind", display.transform).transform;
        display._itemViewPrefab = Prefab(() =>
        {
            var row = Add<ItemView>("Speed");
            row.speedText = Tmp("Speed", row.transform);
            row.rightText = Tmp("Right", row.transform);
            row.allText = Tmp("All", row.transform);
            return row;
        });
    }

    /// <summary>The settings and message panels (on the school canvas) and their buttons.</summary>
    static void PublicPanel(Transform school)
    {
        var panel = Add<UIPublicPanel>("PublicPanel", school);
        var settingsButton = LocButton("SettingsButton", panel.transform, "settings");
        Set(panel, "settingsButton", settingsButton);
        Set(panel, "socialButton", LocButton("MessageButton", panel.transform, "messages"));
        Set(panel, "facebookProfileIcons", new RawImage[0]);
        Set(panel, "ignoreObjects", new[] { settingsButton.transform });

        Transform settings = Node("SettingsPanel", school).transform;
        Set(panel, "settingsPanel", settings);
        Set(panel, "hintToggle", Wired(Toggle("Hints", settings), panel, "OnHintToggle", "settings_hints"));
        var volume = Add<Slider>("Volume", settings);
        volume.onValueChanged.AddPersistentListener(panel, "OnSoundSliderChange");
        Set(panel, "soundSlider", volume);
        var audioType = Add<ToggleGroup>("AudioType", settings);
        Set(panel, "audioTypeToggle", audioType);
        Wired(Toggle("tone", audioType.transform, false, audioType), panel, "OnAudioTypeChange", "settings_tones");
        Wired(Toggle("text", audioType.transform, false, audioType), panel, "OnAudioTypeChange", "settings_spoken");
        Set(panel, "frameRateText", Tmp("FrameRate", settings));
        Button("FpsDown", settings, "-");
        Button("FpsUp", settings, "+");
        Set(panel, "vsyncToggle", Wired(Toggle("VSync", settings), panel, "OnVSync", "vsycn"));
        Transform languages = Node("Languages", panel.transform).transform;
        Set(panel, "languagePanel", languages);
        (SystemLanguage language, string name)[] offered =
        {
            (SystemLanguage.English, "English"), (SystemLanguage.Russian, "Русский"), (SystemLanguage.Ukrainian, "Українська"),
            (SystemLanguage.Belarusian, "Беларуская"), (SystemLanguage.Polish, "Polski"), (SystemLanguage.Romanian, "Română"),
            (SystemLanguage.Italian, "Italiano"), (SystemLanguage.Estonian, "Eesti"),
        };
        foreach (var (language, name) in offered)
            Button(language.ToString(), languages, name).gameObject.AddComponent<LanguageIdContainer>().id = (int)language;
        LocButton("ResetCache", settings, "settings_reset_cache");

        Transform message = Node("MessagePanel", school).transform;
        Set(panel, "socialPanel", message);
        Set(panel, "messageText", Tmp("Text", message));
        LocButton("Close", message, "close");
    }

    /// <summary>A toggle with a localized label, whose onValueChanged the panel's inspector wires to method.</summary>
    static Toggle Wired(Toggle toggle, Object target, string method, string key)
    {
        Localized("Label", toggle.transform, key);
        toggle.onValueChanged.AddPersistentListener(target, method);
        return toggle;
    }

    /// <summary>A text that takes the current language's string under key.</summary>
    static TextMeshProUGUI Localized(string name, Transform parent, string key)
    {
        TextMeshProUGUI text = Tmp(name, parent);
        text.gameObject.AddComponent<TextMeshProUGUILocalization>().key = key;
        return text;
    }

    static Button LocButton(string name, Transform parent, string key)
    {
        Button button = Button(name, parent);
        Localized("Text", button.transform, key);
        return button;
    }

    static Popup Popup(string name, Transform canvas, int buttons)
    {
        var popup = Hidden(Add<Popup>(name, canvas));
        Set(popup, "messageText", Tmp("Message", popup.transform));
        Set(popup, "canvasGroup", popup.gameObject.AddComponent<CanvasGroup>());
        Set(popup, "buttons", Enumerable.Range(1, buttons).Select(i => Button("Button" + i, popup.transform, "")).ToArray());
        return popup;
    }
}
