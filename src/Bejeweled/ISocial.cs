using System;
using UnityEngine;

namespace Bejeweled
{
    /// <summary>
    /// One social network's sign-in, profiles, incoming app requests and dialogs.
    /// </summary>
    public interface ISocial
    {
        event Action<SocialNetwork> OnSocialNetworkInitialized;
        event Action<SocialNetwork, SocialLoginType> OnSocialNetworkLoginChanged;
        /// <summary>Raised once profiles and friends have loaded; IsDataLoaded is then true.</summary>
        event Action<SocialNetwork> OnSocialNetworkDataLoaded;
        /// <summary>Raised when GetRequestData finishes; the requests are null when it failed.</summary>
        event Action<SocialNetwork, AppRequestData[]> OnSocialNetworkAppRequestDataLoaded;
        event Action<SocialNetwork, Texture, string> OnSocialNetworkProfilePictureLoaded;

        bool IsAuthenticated();
        bool IsDataLoaded();
        bool IsCompliantForSocialFeatures();
        void Login();
        /// <summary>The profile of uid, or of the local player for a null uid; null when unknown.</summary>
        SocialProfile? GetProfile(string uid);
        /// <summary>Fetches uid's picture; OnSocialNetworkProfilePictureLoaded reports it.</summary>
        void LoadProfilePicture(string uid);
        void GetRequestData();
        /// <summary>Deletes the request on the network, so it is not delivered again.</summary>
        void DeleteRequest(AppRequestData request);
        /// <summary>Opens the dialog; its handler is called exactly once, with (success, raw result).</summary>
        void ShowUI(SocialDialogBuilder dialog);
    }
}
