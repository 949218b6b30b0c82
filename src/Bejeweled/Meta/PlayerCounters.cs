/*
 * Adds one to a counter's saved value under its key in the current profile data, then calls
 * OnDataChanged.
 */
using Bejeweled.Content;
using Bejeweled.Persistence;

namespace Bejeweled.Meta
{
    public class PlayerCounters : IPlayerCounters
    {
        public void Increment(CounterDescription counter)
        {
            PlayerProfileData data = PlayerProfileData.Current;
            PlayerProfileData.Set(data.Counters, counter.Key(), PlayerProfileData.Get(data.Counters, counter.Key()) + 1);
            data.OnDataChanged();
        }
    }
}
