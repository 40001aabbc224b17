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

        private List<string> qualityOptions2 = new List<string>() { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private List<string> qualityOptions1 = new List<string>() { "Очень низкие", "Низкие", "Средние", "Высокие", "Очень высокие", "Ультра" };
        private List<string> qualityOptions0 = new List<string>() { "Дуже низькі", "Низькі", "Середні", "Високі", "Дуже високі", "Ультра" };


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

            // -1 when FpsMax is not in frameCount. VSyncChange then steps from that position.
            _vSyncIndex = GetIndex();
            qualityDropdown.value = CameraManager.QualityIndex;

            volumeImage.fillAmount = AudioManager.MusicVolume;
            soundsImage.fillAmount = AudioManager.SoundVolume;
            _langIndex = AppManager.LanguageIndex;
            // A direction of 0 just refreshes the language label and the vSync text for the stored
            // index.
            LanguageChange(0);
        }

        public void AddVolume(int count)
        {
            // Each step is 1/(sliderParts*count), clamped to 0–1. With 12 parts and count 1 that
            // is 1/12. Negative count lowers the volume, and a count of 0 gives infinity, which
            // the clamp pins to 1.
            var newFloat = Mathf.Clamp(AudioManager.MusicVolume + 1f / (sliderParts * count), 0, 1f);
            var value = newFloat;
            volumeImage.fillAmount = value;
            AudioManager.MusicVolume = newFloat;
        }

        public void AddSounds(int count)
        {
            var newFloat = Mathf.Clamp(AudioManager.SoundVolume + 1f / (sliderParts * count), 0, 1f);
            var value = newFloat;
            soundsImage.fillAmount = value;
            AudioManager.SoundVolume = newFloat;
        }

        public void LanguageChange(int direction)
        {
            var index = _langIndex + direction;
            var languages = AppManager.languages;

            // Language index wraps at both ends of the dictionary keys.
            if (index >= languages.Keys.Count)
                index = 0;

            if (index < 0)
                index = languages.Keys.Count - 1;

            _langIndex = index;

            var key = languages.Keys.ToArray()[_langIndex];

            languageText.text = key.ToUpper();

            AppManager.LanguageIndex = _langIndex;
            SetLang(CameraManager.FpsMax);
        }

        public void VSyncChange(int direction)
        {
            _vSyncIndex = GetIndex();
            var frameCount = CameraManager.frameCount;
            var index = _vSyncIndex + direction;

            // The frame-rate choice wraps around the frameCount array in both directions.
            if (index >= frameCount.Length)
                index = 0;

            if (index < 0)
                index = frameCount.Length - 1;

            _vSyncIndex = index;

            SetLang(frameCount[_vSyncIndex]);
            CameraManager.FpsMax = frameCount[_vSyncIndex];

            // The FPS setting is only pushed live when a camera manager exists, e.g. not in the
            // start menu.
            if (Singleton<CameraManager>.I != null)
                CameraManager.ChangeFPS();
        }

        private int GetIndex()
        {
            var fpsMax = CameraManager.FpsMax;
            var vSyncIndex = Array.IndexOf(CameraManager.frameCount, fpsMax);
            return vSyncIndex;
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
            if (_isActiveTab)
                CloseActiveTab();
            // Returns to the in-game menu when a game is running, otherwise to the start menu.
            if (Singleton<GameManager>.I != null)
                Singleton<UIPanelManager>.I.Show<MenuPanel>();
            else
                Singleton<UIPanelManager>.I.Show<StartMenu>();
        }

        public void Apply()
        {
            // Apply first closes an open tab. Only from the main list does it leave the panel.
            if (_isActiveTab)
                CloseActiveTab();
            else
                Home();
            SaveManager.currentSave.UpdateSettings();
        }

        public override void Hide()
        {
            if (_isActiveTab)
                CloseActiveTab();
            base.Hide();
            // Settings are saved on every hide, including hides that do not go through Apply.
            SaveManager.currentSave.UpdateSettings();
        }

        public void OpenTab(int n)
        {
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

        private void SetLang(string str)
        {
            // "auto" and "off" are localized. Any other entry is shown as its raw text.
            if (str == "auto")
            {
                vSyncText.text = AppManager.GetLangString("vsycn");
            }
            else if (str == "off")
            {
                vSyncText.text = AppManager.GetLangString("off");
            }
            else
            {
                vSyncText.text = str;
            }
        }

        public void ChangeQualityOptionsLang()
        {
            qualityDropdown.ClearOptions();
            // Dropdown labels follow language index 0, 1 or 2. Any other index leaves the dropdown
            // empty.
            if (_langIndex == 0) qualityDropdown.AddOptions(qualityOptions0);
            else
            if (_langIndex == 1) qualityDropdown.AddOptions(qualityOptions1);
            else
            if (_langIndex == 2) qualityDropdown.AddOptions(qualityOptions2);
            qualityDropdown.value = CameraManager.QualityIndex;
        }

        public void ChangeQualityLevel()
        {
            if (QualitySettings.GetQualityLevel() != qualityDropdown.value)
            {
                CameraManager.QualityIndex = qualityDropdown.value;
                CameraManager.ChangeQuality(qualityDropdown.value);
            }
        }

    }
}
