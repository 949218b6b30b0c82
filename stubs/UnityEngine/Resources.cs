// Stand-in for UnityEngine.Resources: loads assets from the Resources folder copied beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".txt", ".json", ".bytes" };

        // Resources/<path>.json read into a new T (a TextAsset reads the plain file); null when there is no such file.
        public static T Load<T>(string path) where T : Object
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string assetName = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string extension in textExtensions)
                {
                    if (File.Exists(basePath + extension))
                    {
                        return (T)(Object)new TextAsset(File.ReadAllText(basePath + extension)) { name = assetName };
                    }
                }
                return null;
            }
            if (!File.Exists(basePath + ".json"))
            {
                return null;
            }
            return (T)JsonAssetReader.ReadAsset(File.ReadAllText(basePath + ".json"), typeof(T), assetName);
        }
    }
}
