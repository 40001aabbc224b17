/*
 * Level asset holding scene names, start pose, cards, map art, music and map bounds.
 */
using UnityEngine;
namespace Game
{
    [CreateAssetMenu(fileName = "LevelsData", menuName = "Data/Level", order = 3)]
    [System.Serializable]
    public class GameLevel : ScriptableObject
    {
        public string worldNameKey;
        public string scene;
        public string historyScene;
        public HistoryCount historyCount;
        public string mission;
        public Vector3 startPos;
        public float startRotY;
        public CardData cardsData;
        public Sprite map;
        public Sprite backGround;
        public AudioClip music;
        public Vector2 mapBottomLeft;
        public Vector2 mapTopRight;
        [System.NonSerialized] public int index;

        public Vector2 GetUICoordinatesForMap(Vector3 position, Rect rect)
        {
            var mapSize = mapTopRight - mapBottomLeft;
            // Normalises world x and z against the map bounds. With bounds (0,0) to (100,50),
            // position x 50, z 25 and a 200x100 rect, the result is (0.5,0.5) scaled to (100,50).
            // Only the rect's size is used, not its position.
            var coordinates = (new Vector2(position.x, position.z) - mapBottomLeft) / mapSize;
            return new Vector2(rect.width * coordinates.x, rect.height * coordinates.y);
        }

        public Levels.LevelConfig GetConfig()
        {
            // name is the asset's object name, and file_name gets worldNameKey.
            return new Levels.LevelConfig()
            {
                name = name,
                scene = scene,
                history_scene = historyScene,
                file_name = worldNameKey,
                historyCount = historyCount
            };
        }
    }
}
