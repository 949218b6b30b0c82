/*
 * Exposes two temporal items, FreeChickenTreat and InfiniteLives, as static properties. Each reads
 * a private field of the shared Instance from GenericContentMap, so every caller gets the same
 * item objects.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class TemporalItems : GenericContentMap<TemporalItems, TemporalItemList, TemporalItem>
    {
        private static readonly string ResourceFile = "AllTemporalItems_List";

        private readonly TemporalItem _FreeChickenTreat;
        public static TemporalItem FreeChickenTreat
        {
            get { return Instance._FreeChickenTreat; }
        }

        private readonly TemporalItem _InfiniteLives;
        public static TemporalItem InfiniteLives
        {
            get { return Instance._InfiniteLives; }
        }
    }
}
