using System.Collections.Generic;
using Bejeweled;

namespace Lanronix.Facebook
{
    /// <summary>
    /// Marks requests and gifts as dealt with: they leave the pending lists, and accepted gifts
    /// are granted to the player.
    /// </summary>
    public static class GiftGroupUtils
    {
        /// <summary>
        /// Drops the pending requests for giftKey from these friends, once the gift went to them.
        /// </summary>
        public static void MarkRequestsByUsersAsRead(List<string> userIds, string giftKey)
        {
            RequestTrackedData data = FacebookRequestManager.instance.GetTrackedData();
            data.PendingRequests.RemoveAll(request => request.GiftKey == giftKey && userIds.Contains(request.Uid));
            data.OnDataChanged();
        }

        /// <summary>
        /// Accepts the gift: grants its item and removes it from the pending gifts.
        /// </summary>
        public static void MarkGiftAsRead(GiftObject gift)
        {
            Accept(gift);
            FacebookRequestManager.instance.GetTrackedData().OnDataChanged();
        }

        public static void MarkGiftGroupAsRead(GiftGroup group)
        {
            foreach (GiftObject gift in group.Gifts)
            {
                Accept(gift);
            }
            FacebookRequestManager.instance.GetTrackedData().OnDataChanged();
        }

        private static void Accept(GiftObject gift)
        {
            Dictionary<string, List<GiftObject>> pending = FacebookRequestManager.instance.GetTrackedData().PendingGifts;
            List<GiftObject> gifts;
            if (!pending.TryGetValue(gift.GiftKey, out gifts) || !gifts.Remove(gift))
            {
                return;
            }
            if (gifts.Count == 0)
            {
                pending.Remove(gift.GiftKey);
            }
            GiftItems.FromKey(gift.GiftKey).Award();
        }
    }
}
