/*
 * Keeps the hub page's charm tag pointed at the local player and initializes the charm inventories
 * one after another. Refresh runs on Start, OnEnable and each profile-picture load; it subscribes
 * to the social network manager once, then passes the local profile's uid to the tag display, or
 * null until authentication, social data and friend progress are all loaded. The tag display is
 * shown or hidden with the hub page's activation.
 */
using System.Collections;
using UnityEngine;
using Bejeweled;


public class CharmsHubPageContentController : MonoBehaviour
{
    [SerializeField]
    private LiveHubPage liveHubPage;
    [SerializeField]
    private CharmTagDisplay charmTag;
    [SerializeField]
    private CharmsInventory[] inventories;

    private ISocial facebook;

    private void Start()
    {
        liveHubPage.OnActivate += OnHubPageActivate;
        Refresh();

        StartCoroutine(Initialize());
    }

    private void OnDestroy()
    {
        liveHubPage.OnActivate -= OnHubPageActivate;
        if (facebook != null)
        {
            facebook.OnSocialNetworkProfilePictureLoaded -= HandleOnSocialNetworkProfilePictureLoaded;
        }
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void HandleOnSocialNetworkProfilePictureLoaded(SocialNetwork network, Texture texture, string uid)
    {
        Refresh();
    }

    private void Refresh()
    {
        if (facebook == null)
        {
            // Acquired here rather than in Start because Unity runs OnEnable first, so Refresh may
            // be the first to need it.
            facebook = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
            facebook.OnSocialNetworkProfilePictureLoaded += HandleOnSocialNetworkProfilePictureLoaded;
        }
        if (facebook.IsAuthenticated() && facebook.IsDataLoaded() && FriendProgressManager.instance.isLoaded)
        {
            SocialProfile? localProfile = facebook.GetProfile(null);
            if (localProfile != null)
            {
                StartCoroutine(SetCharmTag(localProfile.Value.uid));
                return;
            }
        }
        // A null uid still marks the tag as local, so the empty tag stays editable.
        StartCoroutine(SetCharmTag(null));
    }

    private IEnumerator SetCharmTag(string uid)
    {
        // hideDuringPlay will update OnEnable, so wait one frame to set the uid
        yield return null;
        charmTag.SetPlayerID(uid, true);
    }

    private IEnumerator Initialize()
    {
        for (int i = 0; i < inventories.Length; i++)
        {
            CharmsInventory inventory = inventories[i];
            // Each inventory finishes initializing before the next one starts.
            yield return inventory.Initialize();
        }
    }

    private void OnHubPageActivate(bool active)
    {
        charmTag.gameObject.SetActive(active);
    }

}
