// Stand-in for UnityEngine.SceneManagement: scenes are built by the host when sceneLoaded is raised.
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static string pending;

        // Raised after a load has destroyed the old scene's objects; the host builds the new scene's objects here.
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene ActiveScene { get; private set; }

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            string sceneName = pending;
            pending = null;
            World.DestroyRoots(true);
            ActiveScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(ActiveScene, LoadSceneMode.Single);
        }

        internal static void ClearState()
        {
            pending = null;
            sceneLoaded = null;
            ActiveScene = default(Scene);
        }
    }
}
