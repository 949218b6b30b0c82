/*
 * Reads a stat's saved value from the current profile data by its key and casts it to int.
 */
using Bejeweled.Content;
using Bejeweled.Persistence;

namespace Bejeweled.Meta
{
    public class PlayerStats : IPlayerStats
    {
        public int Value(StatDescription stat)
        {
            return (int)PlayerProfileData.Get(PlayerProfileData.Current.Stats, stat.Key());
        }
    }
}
