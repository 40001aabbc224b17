// Stand-in for Firebase.Auth: no service; the signed-in user is a local one whose id is made once and kept in a file
// under Application.persistentDataPath (firebase-user.json, where DisplayName can be set too).
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Firebase.Auth
{
    public sealed class FirebaseUser
    {
        [JsonProperty] public string UserId { get; internal set; }
        [JsonProperty] public string DisplayName { get; internal set; } = string.Empty;
    }

    public sealed class FirebaseAuth
    {
        FirebaseUser user;
        string userFile;

        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        /// <summary>The local user of the current data folder, made and saved on first use.</summary>
        public FirebaseUser CurrentUser
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "firebase-user.json");
                if (file == userFile)
                    return user;
                userFile = file;
                user = File.Exists(file) ? JsonConvert.DeserializeObject<FirebaseUser>(File.ReadAllText(file)) : null;
                if (string.IsNullOrEmpty(user?.UserId))
                {
                    user = new FirebaseUser { UserId = Guid.NewGuid().ToString("N"), DisplayName = user?.DisplayName ?? string.Empty };
                    File.WriteAllText(file, JsonConvert.SerializeObject(user, Formatting.Indented));
                }
                return user;
            }
        }
    }
}
