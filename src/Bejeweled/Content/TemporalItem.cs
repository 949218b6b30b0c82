using System;

namespace Bejeweled.Content
{
    /// <summary>
    /// An item held for a time: each unit granted extends the player's timer by the default
    /// duration.
    /// </summary>
    public class TemporalItem : InventoryItem, ITemporalItem
    {
        public int _DefaultInitialDurationMinutes;
        /// <summary>
        /// The first-use tutorial shown after the item is first bought; may be null.
        /// </summary>
        public Bejeweled.Ui.DialogSequence TutorialSequence;

        public TimeSpan DefaultInitialDuration()
        {
            return TimeSpan.FromMinutes(_DefaultInitialDurationMinutes);
        }
    }
}
