// Stand-in for UnityEngine.U2D.SpriteAtlas: GetSprite gives a blank sprite of that name. Part of the engine stand-in
// (see README); not Unity's code.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) => Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), Vector2.one / 2);
    }
}
