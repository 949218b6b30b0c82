/*
 * Gives typed access to the Life and CharmMessage gift assets in AllGiftItems_List. Each property
 * returns null when no asset has the matching name, so callers must handle that case.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class GiftItems : GenericContentMap<GiftItems, GiftItemList, GiftDescription>
    {
        private static readonly string ResourceFile = "AllGiftItems_List";

        private readonly GiftDescription _Life;
        public static GiftDescription Life
        {
            get { return Instance._Life; }
        }

        private readonly GiftDescription _CharmMessage;
        public static GiftDescription CharmMessage
        {
            get { return Instance._CharmMessage; }
        }
    }
}
