using System;
using System.Collections.Generic;

namespace Bejeweled.Persistence
{
    /// <summary>
    /// The local player's saved profile: inventory, unlocks, temporal expiries, stats, counters and
    /// recently used charms. Content is kept under its Key().
    /// </summary>
    public class PlayerProfileData : Endure.Persistable<PlayerProfileData>
    {
        [Serializable]
        public class Entry
        {
            public string Key;
            public long Value;
        }

        public List<Entry> Inventory = new List<Entry>();
        public List<string> Unlocked = new List<string>();
        /// <summary>
        /// Expiry times in UTC ticks.
        /// </summary>
        public List<Entry> TemporalExpiries = new List<Entry>();
        public List<Entry> Stats = new List<Entry>();
        public List<Entry> Counters = new List<Entry>();
        public List<string> RecentlyUsedCharms = new List<string>();

        /// <summary>
        /// The data in use; another player's data replaces it through GamePersistableManager.
        /// </summary>
        public static PlayerProfileData Current
        {
            get { return GamePersistableManager.GetPersistable<PlayerProfileData>(null); }
        }

        public static long Get(List<Entry> entries, string key)
        {
            Entry entry = entries.Find(e => e.Key == key);
            return entry == null ? 0 : entry.Value;
        }

        public static void Set(List<Entry> entries, string key, long value)
        {
            Entry entry = entries.Find(e => e.Key == key);
            if (entry == null)
            {
                entries.Add(new Entry { Key = key, Value = value });
            }
            else
            {
                entry.Value = value;
            }
        }
    }
}
