using System;
using Bejeweled.Content;
using Bejeweled.Persistence;

namespace Bejeweled.Meta
{
    /// <summary>
    /// When each temporal item the player holds runs out, saved in PlayerProfileData.
    /// </summary>
    public class PlayerTemporals : IPlayerTemporals
    {
        public TimeSpan TimeRemaining(TemporalItem item)
        {
            return Expiry(item) - DateTime.UtcNow;
        }

        /// <summary>
        /// Adds the time after what is left, or from now when the item has run out.
        /// </summary>
        public void Extend(TemporalItem item, TimeSpan duration)
        {
            DateTime start = Expiry(item) > DateTime.UtcNow ? Expiry(item) : DateTime.UtcNow;
            PlayerProfileData data = PlayerProfileData.Current;
            PlayerProfileData.Set(data.TemporalExpiries, item.Key(), (start + duration).Ticks);
            data.OnDataChanged();
        }

        private static DateTime Expiry(TemporalItem item)
        {
            return new DateTime(PlayerProfileData.Get(PlayerProfileData.Current.TemporalExpiries, item.Key()), DateTimeKind.Utc);
        }
    }
}
