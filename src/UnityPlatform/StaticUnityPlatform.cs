/*
 * Hands every caller the one BejeweledStarsUnityPlatform, created once when the class is first
 * initialized.
 */
namespace UnityPlatform
{
    public static class StaticUnityPlatform
    {
        private static readonly BejeweledStarsUnityPlatform platform = new BejeweledStarsUnityPlatform();

        public static BejeweledStarsUnityPlatform Get()
        {
            return platform;
        }
    }
}
