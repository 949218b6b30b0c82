using UnityEngine;

namespace Bejeweled
{
    /// <summary>
    /// The app's services: the instance set by BejApp, with the localizer and local player
    /// forwarded from it, and the services reached statically.
    /// </summary>
    public static class App
    {
        static App()
        {
            EngineLoop.Resetting += () =>
            {
                Instance = null;
                SceneNavigator = null;
                SoundManager = null;
                Platform = null;
            };
        }

        public static IApp Instance { get; set; }

        public static Bejeweled.Platform.ILocalizer Localizer
        {
            get { return Instance == null ? null : Instance.Localizer; }
        }

        public static ILocalPlayer LocalPlayer
        {
            get { return Instance == null ? null : Instance.LocalPlayer; }
        }

        public static SceneNavigator SceneNavigator { get; set; }

        public static LanroNix.Audio.SoundManager SoundManager { get; set; }

        public static Bejeweled.Platform.GamePlatform Platform { get; set; }
    }
}
