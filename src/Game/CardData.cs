/*
 * ScriptableObject asset holding a reorderable array of Card entries.
 */
using SubjectNerd.Utilities;
using UnityEngine;
namespace Game
{
    [CreateAssetMenu(fileName = "CardData", menuName = "Data/Cards", order = 2)]
    public class CardData : ScriptableObject
    {
        [SerializeField] [Reorderable] public Card[] cards;
    }
}
