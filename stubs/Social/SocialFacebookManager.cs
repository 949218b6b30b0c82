// Stand-in for the Facebook sign-in and social service: starts logged out; Login logs in the local player, and the save
// follows the social id (FacebookRequestManager expects that); friends and incoming app requests exist only as the host
// adds them; app-request dialogs answer on the next frame with every recipient reached (less any the host says the
// player unticks, or cancelled when the host says the player cancels); invites are accepted.
using System;
using System.Collections.Generic;
using Bejeweled.Persistence;
using Newtonsoft.Json;
using UnityEngine;

namespace Bejeweled
{
    public class SocialFacebookManager : ISocial
    {
        private readonly Dictionary<string, SocialProfile> friends = new Dictionary<string, SocialProfile>();
        private readonly List<AppRequestData> requests = new List<AppRequestData>();
        private bool loggedIn;
        private bool dataLoaded;
        private int dialogCount;

        public event Action<SocialNetwork> OnSocialNetworkInitialized;
        public event Action<SocialNetwork, SocialLoginType> OnSocialNetworkLoginChanged;
        public event Action<SocialNetwork> OnSocialNetworkDataLoaded;
        public event Action<SocialNetwork, AppRequestData[]> OnSocialNetworkAppRequestDataLoaded;
        public event Action<SocialNetwork, Texture, string> OnSocialNetworkProfilePictureLoaded;

        /// <summary>The profile Login signs in (host-settable).</summary>
        public SocialProfile LocalProfile = new SocialProfile { uid = "100000000000001", firstName = "Player" };

        /// <summary>The last dialog shown, and how many invite dialogs were accepted (for the host).</summary>
        public SocialDialogBuilder LastDialog { get; private set; }
        public int InvitesSent { get; private set; }

        /// <summary>Host knobs: the player cancels the next dialog, or unticks this recipient in it.</summary>
        public bool CancelNextDialog;
        public string UntickNextRecipient;

        public void AddFriend(string uid, string firstName)
        {
            friends[uid] = new SocialProfile { uid = uid, firstName = firstName };
        }

        /// <summary>An app request waiting on the network until the game fetches and deletes it.</summary>
        public void AddAppRequest(AppRequestData request)
        {
            requests.Add(request);
        }

        public int PendingAppRequestCount
        {
            get { return requests.Count; }
        }

        public bool IsAuthenticated()
        {
            return loggedIn;
        }

        public bool IsDataLoaded()
        {
            return dataLoaded;
        }

        /// <summary>The game's own age gate decides.</summary>
        public bool IsCompliantForSocialFeatures()
        {
            return AgeCompliance.GetInstance().IsAgeCompliant();
        }

        public void Login()
        {
            loggedIn = true;
            GamePersistableManager.ChangeID(LocalProfile.uid);
            OnSocialNetworkLoginChanged?.Invoke(SocialNetwork.Facebook, SocialLoginType.LogIn);
            dataLoaded = true;
            OnSocialNetworkDataLoaded?.Invoke(SocialNetwork.Facebook);
        }

        public SocialProfile? GetProfile(string uid)
        {
            if (!loggedIn)
            {
                return null;
            }
            if (uid == null || uid == LocalProfile.uid)
            {
                return LocalProfile;
            }
            SocialProfile profile;
            return friends.TryGetValue(uid, out profile) ? profile : (SocialProfile?)null;
        }

        public void LoadProfilePicture(string uid)
        {
            if (GetProfile(uid) == null)
            {
                return;
            }
            NextFrame(() => OnSocialNetworkProfilePictureLoaded?.Invoke(SocialNetwork.Facebook, Texture2D.Placeholder(uid), uid));
        }

        public void GetRequestData()
        {
            OnSocialNetworkAppRequestDataLoaded?.Invoke(SocialNetwork.Facebook, loggedIn ? requests.ToArray() : null);
        }

        public void DeleteRequest(AppRequestData request)
        {
            requests.Remove(request);
        }

        public void ShowUI(SocialDialogBuilder dialog)
        {
            LastDialog = dialog;
            bool cancelled = CancelNextDialog;
            string unticked = UntickNextRecipient;
            CancelNextDialog = false;
            UntickNextRecipient = null;
            Dictionary<string, object> answer = new Dictionary<string, object>();
            if (cancelled)
            {
                answer["cancelled"] = true;
            }
            else
            {
                answer["request"] = "request" + (++dialogCount);
                answer["to"] = dialog.Recipients.FindAll(id => id != unticked);
            }
            string text = JsonConvert.SerializeObject(answer);
            NextFrame(() => dialog.Handler(!cancelled, text));
        }

        public void InviteFriends()
        {
            InvitesSent++;
        }

        private static void NextFrame(Action action)
        {
            EngineLoop.AddTween(dt =>
            {
                action();
                return false;
            });
        }
    }
}
