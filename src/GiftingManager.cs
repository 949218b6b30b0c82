/*
 * Builds a gift or charm-message request for one friend. It looks up the gift by key, localizes a
 * title and a message with the item's singular name, sends the request through the request manager
 * and reports the send.
 */
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Content;
using Lanronix.Facebook;

/// <summary>
/// Sends one gift, or one charm message, to a friend through the request dialog.
/// </summary>
public class GiftingManager
{
    public static readonly GiftingManager instance = new GiftingManager();

    public void Gift(string giftKey, string uid, string charmMessage, string sourceName)
    {
        Send(giftKey, uid, charmMessage, sourceName, "GiftRequestTitle", "GiftRequestMessage");
    }

    /// <summary>giftKey is the charm-message gift's key.</summary>
    public void Message(string giftKey, string uid, string charmMessage, string sourceName)
    {
        Send(giftKey, uid, charmMessage, sourceName, "CharmMessageRequestTitle", "CharmMessageRequestMessage");
    }

    private void Send(string giftKey, string uid, string charmMessage, string sourceName, string titleId, string messageId)
    {
        GiftDescription gift = GiftItems.FromKey(giftKey);
        // Both strings get the same {ITEM_NAME} replacement, the gift's singular name.
        Dictionary<string, string> replacements = new Dictionary<string, string>();
        replacements["{ITEM_NAME}"] = gift.NameSingular();
        string title = App.Localizer.GetLocalizedString(titleId, replacements);
        string message = App.Localizer.GetLocalizedString(messageId, replacements);
        // Gift and Message both send RequestType.Gift to a single recipient; only the title and
        // message ids differ.
        FacebookRequestManager.instance.SendGiftRequest(title, message, gift, new[] { uid }, RequestType.Gift, charmMessage);
        CopernicusObject.instance.ReportUIBehavior(sourceName, "Gift", giftKey, "Send");
    }
}
