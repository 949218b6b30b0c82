/*
 * Shows a small stack of profile pictures on a map node for one optional player id and any number
 * of friend ids. Callers store ids with AddPlayer and AddFriend, then call Refresh, which rebuilds
 * the pictures from scratch with the player counted first. When more than one id is stored,
 * clicking any picture opens an expanded list of every stored id in place of the stack. Closing
 * that list rebuilds the stack through Refresh, and Clear forgets all ids and destroys the
 * pictures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Bejeweled;

public class FriendsOnNode : MonoBehaviour {
    [SerializeField] private GameObject playerPicturePrefab;
    [SerializeField] private GameObject friendPicturePrefab;
    [SerializeField] private GameObject expandedListPrefab;
    [SerializeField] private GameObject playerProfileDialogPrefab;
    [SerializeField] private GameObject friendProfileDialogPrefab;
    /// <summary>
    /// Caps the whole stack, player picture included: with the default 2 and a player set, only one
    /// friend picture appears.
    /// </summary>
    [SerializeField] private int showFriendCount = 2;
    [SerializeField] private float shiftUpPercent = 0.25f;
    [SerializeField] private float shiftRightPercent = 0.25f;
    [SerializeField] private float friendPictureScaleFactor = 0.015f;

    private readonly List<string> friendIds = new List<string>();
    private readonly List<FriendPicture> pictures = new List<FriendPicture>();
    
    private Transform myTransform;
    private string playerId;
    private FriendsExpandedList friendsList;
    
    public FriendPicture[] Pictures {
        get { return pictures.ToArray(); }
    }

    private void Awake() {
        myTransform = transform;
    }

    public void AddPlayer(string uid) {
        playerId = uid;
    }

    public void AddFriend(string uid) {
        friendIds.Add(uid);
    }

    public void Refresh() {
        DestroyPictures();

        if (playerId != null) {
            AddPicture(playerId, playerPicturePrefab);
        }
        
        for(int i = 0; i < friendIds.Count && pictures.Count < showFriendCount; ++i) {
            AddPicture(friendIds[i], friendPicturePrefab);
        }

        // Only a lone picture gets a profile dialog. In a stack every dialog prefab stays null
        // from AddPicture, so a click leads to the expanded list instead.
        if (pictures.Count == 1) {
            pictures[0].ProfileDialogPrefab = (playerId != null) ? playerProfileDialogPrefab : friendProfileDialogPrefab;
        }
    }

    private void AddPicture(string uid, GameObject picturePrefab) {
        FriendPicture picture = GameObject.Instantiate(picturePrefab).GetComponent<FriendPicture>();
        picture.source = SourceNames.Map;
        picture.showRank = false;
        picture.LoadImage(uid);
        picture.ProfileDialogPrefab = null;
        picture.transform.SetParent(transform, false);
        picture.transform.localScale = new Vector3(friendPictureScaleFactor, friendPictureScaleFactor, 1.0f);
        // Snapping to this node's world position before applying the local offsets gives every
        // picture the same origin.
        picture.transform.position = myTransform.position;
        Vector3 localPosition = picture.transform.localPosition;
        // Offsets grow with the stack index and are multiplied by the picture scale to turn
        // picture units into this transform's units. With sizeDelta 100x100, the default 0.25
        // shifts and 0.015 scale, the first picture moves up 0.75, and the second moves right
        // 0.375 and up 1.125.
        localPosition.x += (picture.GetComponent<RectTransform>().sizeDelta.x * (shiftRightPercent * pictures.Count)) * friendPictureScaleFactor;
        localPosition.y += (picture.GetComponent<RectTransform>().sizeDelta.y * (0.5f + shiftUpPercent * pictures.Count)) * friendPictureScaleFactor;
        picture.transform.localPosition = localPosition;
        // Later pictures become first siblings, so they draw behind the earlier ones.
        picture.transform.SetAsFirstSibling();
        pictures.Add(picture);
        // sortIndex is one-based, since it is read after the add.
        picture.sortIndex = pictures.Count;
        picture.OnPhotoClicked += HandleOnPhotoClicked;
        picture.UpdateCharmTagNotification();
        this.enabled = true;
    }

    public void Clear() {
        playerId = null;
        friendIds.Clear();
        DestroyPictures();
    }

    private void DestroyPictures() {
        foreach (FriendPicture picture in pictures) {
            picture.OnPhotoClicked -= HandleOnPhotoClicked;
            Destroy(picture.gameObject);
        }
        pictures.Clear();
    }

    public void HandleOnPhotoClicked() {
        // The list uses every stored id, not only the shown ones, with the player first.
        List<string> uids = new List<string>(friendIds);
        if (playerId != null) {
            uids.Insert(0, playerId);
        }
        if (uids.Count > 1) {
            FriendsExpandedList list = GameObject.Instantiate(expandedListPrefab).GetComponent<FriendsExpandedList>();
            list.hasPinnedPlayer = false;
            list.closeOnPictureClick = true;
            list.autoPanToFriendNodes = false;
            list.Show(uids, false);

            FriendPicture mainPicture = pictures[0];
            list.transform.SetParent(mainPicture.transform.parent, false);
            list.transform.localScale = new Vector3(friendPictureScaleFactor, friendPictureScaleFactor, 1.0f);
            list.transform.localPosition = mainPicture.transform.localPosition;
            list.OnClosed += HandleOnExpandedListClosed;
            friendsList = list;
            
            // The stack is destroyed while the list is open. The kept friendsList reference lets
            // the close handler unsubscribe and rebuild.
            DestroyPictures();

            CopernicusObject.instance.ReportUIBehavior(SourceNames.Map, "Stacked Nodes", string.Empty, "Expand");
        }
    }

    private void HandleOnExpandedListClosed() {
        friendsList.OnClosed -= HandleOnExpandedListClosed;
        friendsList = null;
        Refresh();
    }
}
