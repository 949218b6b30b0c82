/*
 * Lets callers increment a player's count for a counter asset.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public interface IPlayerCounters
    {
        void Increment(CounterDescription counter);
    }
}
