/*
 * Reads a player's integer value for a stat asset.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public interface IPlayerStats
    {
        int Value(StatDescription stat);
    }
}
