using System;

namespace Bejeweled.Content
{
    public interface ITemporalItem
    {
        /// <summary>
        /// The time one unit of the item grants.
        /// </summary>
        TimeSpan DefaultInitialDuration();
    }
}
