// Stand-in for UnityEngine.Sprite: a rectangle of a texture used by UI images.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        // Null unless the sprite was packed with an alpha-split atlas (set by the host).
        public Texture2D associatedAlphaSplitTexture { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }

        // A blank sprite standing in for a named image.
        internal static Sprite Placeholder(string name)
        {
            Texture2D texture = Texture2D.Placeholder(name);
            return new Sprite { name = name, texture = texture, rect = new Rect(0, 0, texture.width, texture.height) };
        }
    }
}
