/*
 * Gives typed access to the MessagesSent counter in AllCounters_List, matched by asset name. The
 * property is null if that asset is absent.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class Counters : GenericContentMap<Counters, CounterList, CounterDescription>
    {
        private static readonly string ResourceFile = "AllCounters_List";

        private readonly CounterDescription _MessagesSent;
        public static CounterDescription MessagesSent
        {
            get { return Instance._MessagesSent; }
        }
    }
}
