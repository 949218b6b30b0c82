// Stand-in for UnityEngine.Material: shader settings shared by renderers and UI graphics.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();

        internal Material()
        {
        }

        // A copy: later changes to either material leave the other as it is.
        public Material(Material source)
        {
            name = source.name;
            Floats = new Dictionary<string, float>(source.Floats);
            Textures = new Dictionary<string, Texture>(source.Textures);
        }

        public void SetFloat(string name, float value)
        {
            Floats[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            Textures[name] = value;
        }
    }
}
