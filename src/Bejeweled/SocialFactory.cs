using UnityEngine;

namespace Bejeweled
{
    /// <summary>
    /// Hands out the one manager of each social network, the same instance on every call.
    /// </summary>
    public static class SocialFactory
    {
        private static ISocial facebook;

        static SocialFactory()
        {
            EngineLoop.Resetting += () => facebook = null;
        }

        public static ISocial GetSocialNetworkManager(SocialNetwork network)
        {
            if (facebook == null)
            {
                facebook = new SocialFacebookManager();
            }
            return facebook;
        }

        /// <summary>
        /// A login can be tried while the network is reachable and the player may use social
        /// features. The only caller passes false for showError, and no error is shown here.
        /// </summary>
        public static bool CanAttemptSocialNetworkLogin(bool showError)
        {
            return impl.PlugIns.Instance.IsNetworkReachable() && GetSocialNetworkManager(SocialNetwork.Facebook).IsCompliantForSocialFeatures();
        }
    }
}
