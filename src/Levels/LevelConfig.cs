/*
 * Serializable level description naming its scene, history scene, data file and platform hashes;
 * isTest starts true unless loaded data overrides it.
 */
using System;
using JetBrains.Annotations;

namespace Levels
{
    [Serializable]
    public class LevelConfig
    {
        public string name;
        public string scene;
        public string history_scene;
        public HistoryCount historyCount;
        public string file_name;
        public PlatformHashes hashes;
        /// <summary>
        /// Skipped by serialization, so after loading it stays 0 until assigned.
        /// </summary>
        [NonSerialized] public int index;
        public bool isTest = true;

        [UsedImplicitly]
        public LevelConfig() { }
    }
}
