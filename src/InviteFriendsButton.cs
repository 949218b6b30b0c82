/*
 * Clicking casts the Facebook social manager to its Facebook-specific type and starts its friend
 * invite.
 */
using UnityEngine;

public class InviteFriendsButton : MonoBehaviour {
    public void HandleClick() {
        Bejeweled.SocialFacebookManager manager = (Bejeweled.SocialFacebookManager)Bejeweled.SocialFactory.GetSocialNetworkManager(Bejeweled.SocialNetwork.Facebook);
        manager.InviteFriends();
    }
}
