using System;
using Bejeweled.Content;

namespace Bejeweled
{
    /// <summary>
    /// One line of an offer: the key of the content granted and how many.
    /// </summary>
    [Serializable]
    public class OfferItem
    {
        public string Item;
        public int Quantity;

        /// <summary>
        /// The granted content: an inventory item, a temporal item or an upgrade.
        /// </summary>
        public IContentItem Content()
        {
            return (IContentItem)InventoryItems.FromKey(Item) ?? (IContentItem)TemporalItems.FromKey(Item) ?? UpgradeItems.FromKey(Item);
        }
    }
}
