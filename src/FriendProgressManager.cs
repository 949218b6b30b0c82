/// <summary>
/// Friends' level progress; isLoaded turns true once it is fetched. No friends' progress is
/// fetched here: it counts as loaded with the social network's data.
/// </summary>
public class FriendProgressManager
{
    public static readonly FriendProgressManager instance = new FriendProgressManager();

    public bool isLoaded
    {
        get { return Bejeweled.SocialFactory.GetSocialNetworkManager(Bejeweled.SocialNetwork.Facebook).IsDataLoaded(); }
    }
}
