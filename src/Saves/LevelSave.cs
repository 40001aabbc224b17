/*
 * Per-level save state: collected items, keys and doors keyed by string id with a flag each, plus
 * counters, the player pose and two flags. The full constructor sets the name and start pose,
 * while the parameterless one leaves the name null and both pose vectors at zero.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Saves
{
    public class LevelSave
    {
        public Dictionary<string, bool> collectItems = new Dictionary<string, bool>();
        public string name;
        public Dictionary<string, bool> keys = new Dictionary<string, bool>();
        public Dictionary<string, bool> doors = new Dictionary<string, bool>();
        public int totalBeads = 0;
        public int totalKillEnemy = 0;
        public int countChest = 0; //количество открытых сундуков в уровне
        public Vector3 playerPos;
        public Vector3 playerRot;
        public bool skipHistory = false;
        public bool showMapChest = false;

        public LevelSave(string levelName, Vector3 startPos, float startRot = 0f)
        {
            name = levelName;
            SetDefaults(startPos, startRot);
        }

        [UsedImplicitly]
        public LevelSave() { }

        /// <summary>
        /// Only the yaw comes from startRot, so startRot 90 gives rotation (0, 90, 0). The name and
        /// collected state are not touched, so this resets the pose alone.
        /// </summary>
        public void SetDefaults(Vector3 startPos, float startRot = 0)
        {
            playerRot = new Vector3(0, startRot, 0);;
            playerPos = startPos;
        }
    }
}
