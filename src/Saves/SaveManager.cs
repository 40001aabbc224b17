using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Saves
{
    /// <summary>
    /// The world game's save of the signed-in player: a JSON file per player under
    /// Application.persistentDataPath ("saves/&lt;user key&gt;.json").
    /// </summary>
    public static class SaveManager
    {
        /// <summary>
        /// Public fields only, as the save classes keep their data (Vector3 included).
        /// </summary>
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver()
        };

        /// <summary>
        /// The save of the signed-in player; null until InitSaveFile.
        /// </summary>
        public static PlayerSave currentSave;

        /// <summary>
        /// Makes the signed-in player's save current: read from its file, or new (with the
        /// settings as they are) and written. Returns false when it already was current.
        /// </summary>
        public static bool InitSaveFile()
        {
            string name = string.Join("_", Singleton<Session>.I.UserKey.Split(Path.GetInvalidFileNameChars()));
            string file = Path.Combine(Application.persistentDataPath, "saves", name + ".json");
            if (currentSave != null && currentSave.file == file)
                return false;

            bool exists = File.Exists(file);
            currentSave = exists ? JsonConvert.DeserializeObject<PlayerSave>(File.ReadAllText(file), Settings) : new PlayerSave();
            currentSave.file = file;
            if (!exists)
                currentSave.UpdateSettings();
            return true;
        }

        /// <summary>
        /// Stores the save, then calls onDone. There is no cloud service here: the save is the file.
        /// </summary>
        public static void CloudSave(Action onDone)
        {
            currentSave?.Save();
            onDone?.Invoke();
        }

        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }
    }
}
