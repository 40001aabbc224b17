/*
 * Runs a persistent overlay holding a settings panel, a message panel, a social button and
 * language buttons. Each time settings opens, its controls are refilled from Session,
 * AudioController and QualitySettings, and its handlers write changes straight back to them. Start
 * hides the overlay parts, maps each language id to its button image, and gathers the transforms
 * that count as inside the settings panel. While enabled, the panel listens for scene loads and
 * focus changes: focus landing outside the gathered transforms closes settings, and loading build
 * index 1 shows the settings button.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIPublicPanel : Singleton<UIPublicPanel>
{
    [SerializeField] private RectTransform settingsPanel;
    [SerializeField] private Slider soundSlider;
    [SerializeField] private Button socialButton;
    [SerializeField] private Button settingsButton;
    [SerializeField] private ToggleGroup audioTypeToggle;
    [SerializeField] private Toggle hintToggle;
    [SerializeField] private TextMeshProUGUI frameRateText;
    [SerializeField] private Toggle vsyncToggle;
    [SerializeField] private RectTransform socialPanel;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private RawImage[] facebookProfileIcons;
    [SerializeField] private RectTransform languagePanel;
    [SerializeField] private Transform[] ignoreObjects;
    /// <summary>
    /// Filled in Start from the LanguageIdContainer ids under languagePanel, cast to
    /// SystemLanguage; ActivateLanguageButton indexes it directly, so a language without a button
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<SystemLanguage, Image> languageDict;
    /// <summary>
    /// Index into Session.FrameRates; OnFPS steps and clamps it, and UpdateFPSText re-reads it from
    /// Session.
    /// </summary>
    private int framesId = 0;
    /// <summary>
    /// ignoreObjects plus every transform under settingsPanel; focus on any of these keeps the
    /// settings panel open.
    /// </summary>
    private List<Transform> allObjectsToIgnore;

    public RawImage[] FacebookProfileIcons
    {
        get
        {
            return facebookProfileIcons;
        }
    }
    
    private void Start ()
    {
        foreach(RawImage rawImg in facebookProfileIcons)
        {
            rawImg.transform.parent.gameObject.SetActive(false);
        }

        ToggleSettings(false);        
        ToggleMessage(false);

        // The button starts hidden and afterwards follows the visibility that Session reports on
        // permission changes.
        ChangeSocialButtonVisibility(false);
        Session.OnPermissionsChange += ChangeSocialButtonVisibility;
        settingsButton.gameObject.SetActive(false);

        languageDict = new Dictionary<SystemLanguage, Image>();
        var containers = languagePanel.GetComponentsInChildren<LanguageIdContainer>();
        foreach(LanguageIdContainer container in containers)
        {
            // Dictionary.Add throws on a repeated key, so every language button needs a distinct
            // id.
            languageDict.Add((SystemLanguage)container.id, container.GetComponent<Image>());
        }

        allObjectsToIgnore = new List<Transform>(); 
        allObjectsToIgnore.AddRange(ignoreObjects);
        // Passing true includes inactive children and settingsPanel itself, so hidden sub-panels
        // also count as inside.
        var transforms = settingsPanel.GetComponentsInChildren<Transform>(true);

        foreach (var t in transforms)
        {
            // Skips transforms already listed in ignoreObjects so no entry appears twice.
            if (!allObjectsToIgnore.Contains(t))
            {
                allObjectsToIgnore.Add(t);
            }
        }
    }

    private void OnEnable ()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        EventManager.OnFocusChange += OnFocusChanged;
    }

    private void OnDisable ()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        EventManager.OnFocusChange -= OnFocusChanged;
    }

    public void ToggleSettings(bool isOn)
    {
        settingsPanel.gameObject.SetActive (isOn);
        // Values are read from live state on every open, so changes made elsewhere show up.
        if (isOn)
        {
            hintToggle.isOn = Session.ShowHints;
            soundSlider.value = AudioController.I.ASource.volume;

            Toggle[] toggles = audioTypeToggle.GetComponentsInChildren<Toggle>();
            foreach (var toggle in toggles)
            {
                // Toggles are matched by object name: one containing "tone" is switched on when
                // AType is true, one containing "text" when it is false; names with neither are
                // left alone.
                if (toggle.gameObject.name.ToLower().Contains("tone") && AudioController.I.AType)
                {
                    toggle.isOn = true;
                }
                else if (toggle.gameObject.name.ToLower().Contains("text") && !AudioController.I.AType)
                {
                    toggle.isOn = true;
                }
            }

            UpdateFPSText();
            UpdateVSync();
        }
    }

    public void ToggleMessage(bool isOn)
    {
        socialPanel.gameObject.SetActive (isOn);
        if (isOn)
        {
            // The loaded text arrives through MessageCallback, which writes it into messageText.
            Session.I.LoadMessage(MessageCallback);
        }
    }

    public void OnResetAssetCache()
    {
        // Settings closes before the confirm panel opens; confirming runs
        // Session.I.ResetAssetCache, with no cancel action.
        ToggleSettings(false);
        UIPrimeController.I.GoConfirmPanel(Session.I.ResetAssetCache, null, "", "");
    }

    public void OnSoundSliderChange (float val)
    {
        AudioController.I.ASource.volume = val;
        // Saving on every slider move stores the volume at once.
        AudioController.I.SaveAudioSettings ();
    }

    public void OnAudioTypeChange(bool val)
    {
        // AType is taken from the names of the toggles that are on, not from the argument; if none
        // is on, AType keeps its value.
        Toggle[] toggles = audioTypeToggle.ActiveToggles().ToArray();
        foreach (var toggle in toggles)
        {
            AudioController.I.AType = toggle.gameObject.name.ToLower().Contains("tone");
        }
    }

    public void OnHintToggle(bool isOn)
    {
        Session.I.SetHintShow(isOn);
        if (isOn)
        {
            // Turning hints on makes every loaded UIHint show; turning them off only stores the
            // setting.
            UIHint[] hints = FindObjectsOfType<UIHint>();
            foreach (UIHint hint in hints)
            {
                hint.ForceShow();
            }
        }
    }

    public void OnFPS(int val)
    {
        // val is a step. With four rates and framesId 3, OnFPS(1) gives 4, which clamps back to 3;
        // from 0, OnFPS(-1) clamps to 0.
        framesId += val;
        if (framesId >= Session.FrameRates.Length)
        {
            framesId = Session.FrameRates.Length - 1;
        }
        else if (framesId < 0)
        {
            framesId = 0;
        }
        
        Session.I.SetFPS (Session.FrameRates [framesId]);
        UpdateFPSText ();
    }

    public void OnVSync ()
    {
        Session.I.SetVSync (vsyncToggle.isOn);
    }

    public void OnLanguageChange(LanguageIdContainer container)
    {
        UIPrimeController.I.ChangeLanguage(container.id);
        ActivateLanguageButton((SystemLanguage)container.id);
        // The FPS label is rebuilt because its prefix and "no_limits" text are language strings.
        UpdateFPSText();
    }

    public void ActivateLanguageButton(SystemLanguage sl)
    {
        // Every button is reset to white first, so only the chosen language stays cyan.
        foreach (var image in languageDict.Values)
        {
            image.color = Color.white;
        }
        languageDict[sl].color = Color.cyan;
    }
    
    /// <summary>
    /// Doesn't WORK
    /// </summary>
    public void OnFBLogin ()
    {
    }

    /// <summary>
    /// Doesn't WORK
    /// </summary>
    public void Share()
    {
    }

    private void OnFocusChanged(Component[] components)
    {
        // A null array counts as focus outside the panel; otherwise one component inside the
        // ignore set is enough to keep it open.
        bool shouldHide = components == null;

        if (!shouldHide)
        {
            shouldHide = true;
            for (int i = 0; i < components.Length; i++)
            {
                if (allObjectsToIgnore.Contains(components[i].transform))
                {
                    shouldHide = false;
                    break;
                }
            }
        }

        if (shouldHide)
        {
            ToggleSettings(false);
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Other scenes leave the settings button as it is.
        if (scene.buildIndex == 1)
        {
            settingsButton.gameObject.SetActive(true);
        }
    }

    private void MessageCallback(string messageStr)
    {
        messageText.text = messageStr;
    }

    private void ChangeSocialButtonVisibility(bool isOn)
    {
        socialButton.gameObject.SetActive(isOn);
    }

    private void UpdateFPSText()
    {
        // Re-reading the stored index keeps later OnFPS steps in line with the rate Session
        // actually holds.
        framesId = Session.I.GetFrameRateId();
        var sel = Application.targetFrameRate.ToString();
        // The last rate counts as uncapped, so it is shown as text instead of a number.
        if (framesId == Session.FrameRates.Length - 1)
        {
            sel = AppManager.GetLangString("no_limits");
        }

        frameRateText.text = AppManager.GetLangString("fps_prefix") + ": " + sel;
    }

    private void UpdateVSync()
    {
        // Any non-zero vSyncCount counts as on.
        vsyncToggle.isOn = (QualitySettings.vSyncCount) != 0;
    }
}
