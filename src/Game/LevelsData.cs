/*
 * Asset holding the ordered, reorderable list of all GameLevel assets.
 */
using UnityEngine;
namespace Game
{
    [CreateAssetMenu(fileName = "LevelsData", menuName = "Data/All Levels Data", order = 2)]
    public class LevelsData : ScriptableObject
    {
        [SubjectNerd.Utilities.Reorderable] public GameLevel[] levels;
    }
}
