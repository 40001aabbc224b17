using System.Collections.Generic;
using System.IO;
using Game;
using Newtonsoft.Json;
using Sounds;
using UI;

namespace Saves
{
    /// <summary>
    /// One player's world-game progress: the reached world, each level's save, the cards, the daily
    /// play time and the world settings.
    /// </summary>
    public class PlayerSave
    {
        /// <summary>
        /// Index of the furthest world reached; worlds up to it can be played.
        /// </summary>
        public int lastWorldIndex;
        /// <summary>
        /// Daily play limit in minutes.
        /// </summary>
        public int targetTime;
        /// <summary>
        /// The day gameTime counts for (DateTime.Today in the invariant culture).
        /// </summary>
        public string today;
        /// <summary>
        /// Seconds played on that day.
        /// </summary>
        public float gameTime;
        /// <summary>
        /// Saves of the levels played, by level index.
        /// </summary>
        public Dictionary<int, LevelSave> levels = new Dictionary<int, LevelSave>();
        /// <summary>
        /// The opened tools of each world's card, by world index.
        /// </summary>
        public Dictionary<int, bool[]> playerCards = new Dictionary<int, bool[]>();

        public bool musicOn, soundOn, inverseX, inverseY;
        public float musicVolume, soundVolume;
        public int qualityIndex;
        public string fpsMax;

        /// <summary>
        /// The file this save is kept in.
        /// </summary>
        internal string file;

        /// <summary>
        /// The save of level index, made at its start place if the level was never played.
        /// </summary>
        public LevelSave GetLevel(int index)
        {
            if (!levels.TryGetValue(index, out var level))
            {
                var data = Singleton<AppManager>.I.LevelsData.levels[index];
                levels[index] = level = new LevelSave(data.name, data.startPos, data.startRotY);
            }
            return level;
        }

        /// <summary>
        /// The save of the world a card belongs to; null for no card, a server card or a world
        /// never played.
        /// </summary>
        public LevelSave GetLevelForCard(Card card)
        {
            return card == null || card.fromQuavivex ? null : levels.GetValueOrDefault(card.index);
        }

        /// <summary>
        /// Takes the world settings as they are now and stores the save.
        /// </summary>
        public void UpdateSettings()
        {
            musicOn = AudioManager.MusicOn;
            soundOn = AudioManager.SoundOn;
            musicVolume = AudioManager.MusicVolume;
            soundVolume = AudioManager.SoundVolume;
            inverseX = CameraManager.InverseOnX;
            inverseY = CameraManager.InverseOnY;
            qualityIndex = CameraManager.QualityIndex;
            fpsMax = CameraManager.FpsMax;
            Save();
        }

        /// <summary>
        /// Puts the saved world settings into effect.
        /// </summary>
        public void ApplySettings()
        {
            AudioManager.MusicOn = musicOn;
            AudioManager.SoundOn = soundOn;
            AudioManager.MusicVolume = musicVolume;
            AudioManager.SoundVolume = soundVolume;
            CameraManager.InverseOnX = inverseX;
            CameraManager.InverseOnY = inverseY;
            CameraManager.QualityIndex = qualityIndex;
            CameraManager.ChangeQuality(qualityIndex);
            CameraManager.FpsMax = fpsMax;
        }

        /// <summary>
        /// Gives the saved cards to the cards manager, which then changes them in place.
        /// </summary>
        public void ApplyCards()
        {
            Singleton<CardsManager>.I.playerCards = playerCards;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(this, Formatting.Indented, SaveManager.Settings));
        }
    }
}
