/*
 * Gives typed access to the Coins and ExtraMoves inventory assets in AllInventoryItems_List, bound
 * by asset name through GenericContentMap.
 */
using Bejeweled.Content;

namespace Bejeweled
{
    public sealed class InventoryItems : GenericContentMap<InventoryItems, InventoryItemList, InventoryItem>
    {
        private static readonly string ResourceFile = "AllInventoryItems_List";

        /// <summary>
        /// Null when no asset is named Coins; the gold purchase checks then fail when they call
        /// Key() on it.
        /// </summary>
        private readonly InventoryItem _Coins;
        /// <summary>
        /// The currency that gold-priced offers are paid with.
        /// </summary>
        public static InventoryItem Coins
        {
            get { return Instance._Coins; }
        }

        private readonly InventoryItem _ExtraMoves;
        public static InventoryItem ExtraMoves
        {
            get { return Instance._ExtraMoves; }
        }
    }
}
