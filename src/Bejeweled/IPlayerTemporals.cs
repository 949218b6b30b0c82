using System;
using Bejeweled.Content;

namespace Bejeweled
{
    public interface IPlayerTemporals
    {
        /// <summary>
        /// Zero or negative when the item has run out or was never held.
        /// </summary>
        TimeSpan TimeRemaining(TemporalItem item);
    }
}
