/*
 * Settings screen bound to static AudioManager, CameraManager and AppManager values. OnEnable
 * copies those values into the toggles, fill images and labels, and the handlers write changes
 * straight back. The language and frame-rate pickers cycle through their lists with wrap-around,
 * and sub-tabs replace the main button group until they are closed. Hide and Apply close any open
 * tab and persist through SaveManager.currentSave.UpdateSettings.
 */
using System.Linq;
using Sounds;
using UnityEngine;
using UnityEngine.UI;
using Saves;
using System.Collections.Generic;
using System;

namespace UI
{
    internal class SettingsPanel : UIPanel
    {
        /// <summary>
        /// Number of steps across a volume bar; each step is 1/(sliderParts × count).
        /// </summary>
        public int sliderParts = 12;

        public Toggle musicToggle;
        public Toggle soundToggle;
        public Toggle invereseY;
        public Toggle invereseX;

        public Image volumeImage;
        public Image soundsImage;

        public Text languageText;
        public Text vSyncText;
        public Dropdown qualityDropdown;

        private int _bright;
        private int _langIndex;
        private int _vSyncIndex;

        /// <summary>
        /// Labels for each quality level in dropdown order, one list per language.
        /// </summary>
        private List<string> qualityOptionsEn = new List<string>() { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private List<string> qualityOptionsRu = new List<string>() { "Очень низкие", "Низкие", "Средние", "Высокие", "Очень высокие", "Ультра" };
        private List<string> qualityOptionsUk = new List<string>() { "Дуже низькі", "Низькі", "Середні", "Високі", "Дуже високі", "Ультра" };


        private bool _isActiveTab;
        private int _numActiveTab;

        public GameObject settingButtons;
        public GameObject[] settingsTabs;

        private void OnEnable()
        {
            musicToggle.isOn = AudioManager.MusicOn;
            soundToggle.isOn = AudioManager.SoundOn;

            invereseY.isOn = CameraManager.InverseOnY;
            invereseX.isOn = CameraManager.InverseOnX;

            // The frame-rate index is re-read from the stored cap every time the panel is enabled.
            _vSyncIndex = GetIndex();
            qualityDropdown.value = CameraManager.QualityIndex;

            volumeImage.fillAmount = AudioManager.MusicVolume;
            soundsImage.fillAmount = AudioManager.SoundVolume;
            _langIndex = AppManager.LanguageIndex;
            // A zero step leaves the language unchanged but refreshes its label and the frame-rate
            // text.
            LanguageChange(0);
        }

        public void AddVolume(int count)
        {
            // With sliderParts 12, count 1 adds 1/12 ≈ 0.083 and count -1 removes it, while count
            // 2 adds 1/24; the result is clamped to 0–1.
            var volume = Mathf.Clamp(AudioManager.MusicVolume + 1f / (sliderParts * count), 0, 1f);
            volumeImage.fillAmount = volume;
            AudioManager.MusicVolume = volume;
        }

        public void AddSounds(int count)
        {
            var volume = Mathf.Clamp(AudioManager.SoundVolume + 1f / (sliderParts * count), 0, 1f);
            soundsImage.fillAmount = volume;
            AudioManager.SoundVolume = volume;
        }

        public void LanguageChange(int direction)
        {
            var index = _langIndex + direction;
            var languages = AppManager.languages;

            // Wraps at both ends: stepping past the last language returns to the first, and
            // stepping back from the first goes to the last.
            if (index >= languages.Keys.Count)
                index = 0;

            if (index < 0)
                index = languages.Keys.Count - 1;

            _langIndex = index;

            var key = languages.Keys.ToArray()[_langIndex];

            languageText.text = key.ToUpper();

            AppManager.LanguageIndex = _langIndex;
            // The frame-rate text is redrawn because its "auto" and "off" labels are localized.
            SetVSyncText(CameraManager.FpsMax);
        }

        public void VSyncChange(int direction)
        {
            _vSyncIndex = GetIndex();
            var frameCount = CameraManager.frameCount;
            // If the stored cap is not in frameCount, IndexOf gives -1: +1 then lands on index 0,
            // and -1 wraps to the last entry.
            var index = _vSyncIndex + direction;

            if (index >= frameCount.Length)
                index = 0;

            if (index < 0)
                index = frameCount.Length - 1;

            _vSyncIndex = index;

            SetVSyncText(frameCount[_vSyncIndex]);
            CameraManager.FpsMax = frameCount[_vSyncIndex];

            // The new cap is applied immediately only when a CameraManager instance exists;
            // otherwise it is only stored.
            if (Singleton<CameraManager>.I != null)
                CameraManager.ChangeFPS();
        }

        private int GetIndex()
        {
            return Array.IndexOf(CameraManager.frameCount, CameraManager.FpsMax);
        }

        public void MusicOnChanged(bool value)
        {
            AudioManager.MusicOn = value;
        }

        public void SoundOnChanged(bool value)
        {
            AudioManager.SoundOn = value;
        }

        public void InverseYOnChanged(bool value)
        {
            CameraManager.InverseOnY = value;
            if (Singleton<CameraManager>.I != null)
                Singleton<CameraManager>.I.ChangeInverse();
        }

        public void InverseXOnChanged(bool value)
        {
            CameraManager.InverseOnX = value;
            if (Singleton<CameraManager>.I != null)
                Singleton<CameraManager>.I.ChangeInverse();
        }

        public void Home()
        {
            // Any open tab is closed first; with a GameManager instance MenuPanel is shown,
            // otherwise StartMenu.
            if (_isActiveTab)
                CloseActiveTab();
            if (Singleton<GameManager>.I != null)
                Singleton<UIPanelManager>.I.Show<MenuPanel>();
            else
                Singleton<UIPanelManager>.I.Show<StartMenu>();
        }

        public void Apply()
        {
            // With a tab open, Apply only closes it; otherwise it leaves as Home does. Settings
            // are saved in both cases.
            if (_isActiveTab)
                CloseActiveTab();
            else
                Home();
            SaveManager.currentSave.UpdateSettings();
        }

        public override void Hide()
        {
            // Closing an open tab restores the button group, so the next opening starts on the
            // main page.
            if (_isActiveTab)
                CloseActiveTab();
            base.Hide();
            SaveManager.currentSave.UpdateSettings();
        }

        public void OpenTab(int n)
        {
            // Indexes outside settingsTabs are ignored and leave the current view as it is.
            if (n >= 0 && n < settingsTabs.Length)
            {
                settingButtons.SetActive(false);
                _numActiveTab = n;
                settingsTabs[_numActiveTab].SetActive(true);
                _isActiveTab = true;
            }
        }

        private void CloseActiveTab()
        {
            _isActiveTab = false;
            settingsTabs[_numActiveTab].SetActive(false);
            settingButtons.SetActive(true);
        }

        private void SetVSyncText(string frameRate)
        {
            // The "auto" and "off" entries are shown through localized strings; numeric caps are
            // shown as written.
            if (frameRate == "auto")
            {
                vSyncText.text = AppManager.GetLangString("vsycn");
            }
            else if (frameRate == "off")
            {
                vSyncText.text = AppManager.GetLangString("off");
            }
            else
            {
                vSyncText.text = frameRate;
            }
        }

        public void ChangeQualityOptionsLang()
        {
            qualityDropdown.ClearOptions();
            // Language index 0 uses the Uk list, 1 the Ru list and 2 the En list.
            if (_langIndex == 0) qualityDropdown.AddOptions(qualityOptionsUk);
            else
            if (_langIndex == 1) qualityDropdown.AddOptions(qualityOptionsRu);
            else
            if (_langIndex == 2) qualityDropdown.AddOptions(qualityOptionsEn);
            // Reselects the stored quality after the option list is rebuilt.
            qualityDropdown.value = CameraManager.QualityIndex;
        }

        public void ChangeQualityLevel()
        {
            // Only a value that differs from the active quality level is stored and applied.
            if (QualitySettings.GetQualityLevel() != qualityDropdown.value)
            {
                CameraManager.QualityIndex = qualityDropdown.value;
                CameraManager.ChangeQuality(qualityDropdown.value);
            }
        }

    }
}
