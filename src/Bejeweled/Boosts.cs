/*
 * Gives typed static access to the ButterflyMagnet boost in AllBoosts_List, bound by
 * GenericContentMap through reflection over its underscore fields.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class Boosts : GenericContentMap<Boosts, BoostList, BoostDescription>
    {
        private static readonly string ResourceFile = "AllBoosts_List";

        private readonly BoostDescription _ButterflyMagnet;
        public static BoostDescription ButterflyMagnet
        {
            get { return Instance._ButterflyMagnet; }
        }
    }
}
