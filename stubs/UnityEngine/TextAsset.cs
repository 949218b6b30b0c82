// Stand-in for UnityEngine.TextAsset: a text file imported as an asset.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset()
        {
            text = string.Empty;
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
