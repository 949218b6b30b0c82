using System;
using System.Collections.Generic;
using Bejeweled.Content;
using Bejeweled.Platform;

namespace Lanronix.Facebook
{
    /// <summary>
    /// What one gift kind has been sent: per request type, the total of the current period and the
    /// count per friend. A time-span gift starts a new period at resetTime (unix seconds).
    /// </summary>
    [Serializable]
    public class GiftRestrictions
    {
        public long resetTime;
        public Dictionary<RequestType, int> sentInPeriod = new Dictionary<RequestType, int>();
        public Dictionary<RequestType, Dictionary<string, int>> sentPerFriend = new Dictionary<RequestType, Dictionary<string, int>>();

        /// <summary>
        /// For a time-span gift whose period is over, clears the counts and starts a new period
        /// from now. Life-time counts are never cleared.
        /// </summary>
        public void Initialize(GiftDescription gd)
        {
            if (gd.Restriction != GiftDescription.GiftRestrictionType.TimeSpan)
            {
                return;
            }
            long now = TimeOfDayClock.ToUnixTime(Bejeweled.App.Platform.TimeOfDayClock.CurrentTime);
            if (resetTime <= now)
            {
                sentInPeriod.Clear();
                sentPerFriend.Clear();
                resetTime = now + gd.GetRestrictionPeriodInSeconds();
            }
        }

        public void AddGiftRequests(RequestType type, string[] ids)
        {
            Change(type, ids, 1);
        }

        /// <summary>
        /// Takes recorded sends back out; no count goes below zero.
        /// </summary>
        public void RemoveGiftRequests(RequestType type, string[] ids)
        {
            Change(type, ids, -1);
        }

        public int AmountPastLimitPerPeriod(RequestType type, int count, int limit)
        {
            int sent;
            sentInPeriod.TryGetValue(type, out sent);
            return Math.Max(0, sent + count - limit);
        }

        /// <summary>
        /// The ids already sent limitPerFriend or more; null when there are none or there is no
        /// per-friend limit.
        /// </summary>
        public List<string> GetIdsAtLimit(RequestType type, string[] ids, int limitPerFriend)
        {
            Dictionary<string, int> counts;
            if (limitPerFriend <= 0 || !sentPerFriend.TryGetValue(type, out counts))
            {
                return null;
            }
            List<string> atLimit = null;
            foreach (string id in ids)
            {
                int count;
                if (counts.TryGetValue(id, out count) && count >= limitPerFriend)
                {
                    if (atLimit == null)
                    {
                        atLimit = new List<string>();
                    }
                    atLimit.Add(id);
                }
            }
            return atLimit;
        }

        private void Change(RequestType type, string[] ids, int step)
        {
            int sent;
            sentInPeriod.TryGetValue(type, out sent);
            sentInPeriod[type] = Math.Max(0, sent + step * ids.Length);

            Dictionary<string, int> counts;
            if (!sentPerFriend.TryGetValue(type, out counts))
            {
                counts = new Dictionary<string, int>();
                sentPerFriend[type] = counts;
            }
            foreach (string id in ids)
            {
                int count;
                counts.TryGetValue(id, out count);
                counts[id] = Math.Max(0, count + step);
            }
        }
    }
}
