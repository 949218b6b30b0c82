using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The expanded row of friend pictures that replaces a stack on a map node until it closes.
/// </summary>
public class FriendsExpandedList : MonoBehaviour
{
    [SerializeField] private GameObject friendPicturePrefab;
    [SerializeField] private Transform pictureContainer;

    public bool hasPinnedPlayer;
    public bool closeOnPictureClick;
    public bool autoPanToFriendNodes;

    /// <summary>Raised once, when the list closes; the list then destroys itself.</summary>
    public event Action OnClosed;

    private bool closed;

    /// <summary>One picture per uid, in order; the list is shown at once (animate is not used).</summary>
    public void Show(List<string> uids, bool animate)
    {
        for (int i = 0; i < uids.Count; i++)
        {
            FriendPicture picture = Instantiate(friendPicturePrefab).GetComponent<FriendPicture>();
            picture.transform.SetParent(pictureContainer, false);
            picture.LoadImage(uids[i]);
            picture.sortIndex = i + 1;
            picture.OnPhotoClicked += OnPictureClicked;
        }
    }

    private void Close()
    {
        if (closed)
        {
            return;
        }
        closed = true;
        if (OnClosed != null)
        {
            OnClosed();
        }
        Destroy(gameObject);
    }

    private void OnPictureClicked()
    {
        if (closeOnPictureClick)
        {
            Close();
        }
    }
}
