using Bejeweled;
using Bejeweled.Content;
using Lanronix.Facebook;

public static class SocialUtils
{
    /// <summary>
    /// True when the gift exists and sending it to uid stays within its limits.
    /// </summary>
    public static bool IsRequestAllowed(RequestType type, string giftKey, string uid)
    {
        GiftDescription gift = GiftItems.FromKey(giftKey);
        return gift != null && FacebookRequestManager.instance.CheckRestrictions(gift, new[] { uid }, type) == null;
    }
}
