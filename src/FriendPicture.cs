using System;
using System.Collections.Generic;
using Bejeweled;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend's (or the player's) avatar, loaded from the social network; a click opens the profile
/// dialog when one is set.
/// </summary>
public class FriendPicture : MonoBehaviour
{
    [SerializeField] private RawImage picture;
    [SerializeField] private GameObject charmTagNotification;

    /// <summary>Where the picture is shown, for analytics.</summary>
    public string source;
    public bool showRank;
    /// <summary>One-based place in its stack or list.</summary>
    public int sortIndex;
    /// <summary>The dialog a click opens; none when null.</summary>
    public GameObject ProfileDialogPrefab;

    /// <summary>Raised on every click.</summary>
    public event Action OnPhotoClicked;

    private string uid;
    private ISocial social;

    public void LoadImage(string uid)
    {
        this.uid = uid;
        if (social == null)
        {
            social = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
            social.OnSocialNetworkProfilePictureLoaded += OnPictureLoaded;
        }
        social.LoadProfilePicture(uid);
    }

    private void OnDestroy()
    {
        if (social != null)
        {
            social.OnSocialNetworkProfilePictureLoaded -= OnPictureLoaded;
        }
    }

    public void OnClick()
    {
        if (ProfileDialogPrefab != null)
        {
            DialogManager.Instance.ShowDialog(ProfileDialogPrefab);
        }
        if (OnPhotoClicked != null)
        {
            OnPhotoClicked();
        }
    }

    /// <summary>Shows the charm-tag badge while this player has a charm tag.</summary>
    public void UpdateCharmTagNotification()
    {
        if (charmTagNotification != null)
        {
            List<string> tag = SocialTrackedData.instance.GetCharmTag(uid);
            charmTagNotification.SetActive(tag != null && tag.Count > 0);
        }
    }

    private void OnPictureLoaded(SocialNetwork network, Texture texture, string loadedUid)
    {
        if (loadedUid == uid)
        {
            picture.texture = texture;
        }
    }
}
