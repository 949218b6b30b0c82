using System.Collections.Generic;
using Bejeweled.Content;
using Bejeweled.MTX;
using UnityEngine;

namespace Bejeweled
{
    /// <summary>
    /// Something the player can buy: the items it grants and its price, in coins (_Cost) or in real
    /// money (_Price, the store's display price).
    /// </summary>
    public class OfferDescription : ScriptableObject, IContentItem, IOffer
    {
        private const string ChestKeyPrefix = "chest_";

        public string _Key;
        public Currencies _Currency;
        public int _Cost;
        public string _Price;
        public List<OfferItem> InventoryItems;
        public Sprite SupplementalSprite;

        public string Key()
        {
            return _Key;
        }

        public string Name()
        {
            return App.Localizer.GetLocalizedString(name + "_Name");
        }

        public string Description()
        {
            return App.Localizer.GetLocalizedString(name + "_Description");
        }

        public string CostString()
        {
            return _Currency == Currencies.Gold ? App.Localizer.FormatNumber(_Cost) : _Price;
        }

        public Currencies Currency()
        {
            return _Currency;
        }

        public Dictionary<IContentItem, int> Items()
        {
            var items = new Dictionary<IContentItem, int>();
            foreach (OfferItem line in InventoryItems)
            {
                IContentItem content = line.Content();
                int count;
                items.TryGetValue(content, out count);
                items[content] = count + line.Quantity;
            }
            return items;
        }

        /// <summary>
        /// The offer with this key. A chest key "chest_&lt;color&gt;_&lt;slot&gt;_&lt;rates&gt;" gives a
        /// copy of the offer "chest_&lt;slot&gt;" that keeps the whole chest key; the chest cell
        /// grants the chest itself, so chest offers list no items.
        /// </summary>
        public static OfferDescription FromOfferKey(string key)
        {
            string[] parts = key.Split('_');
            if (!key.StartsWith(ChestKeyPrefix) || parts.Length < 4)
            {
                return Offers.FromKey(key);
            }
            OfferDescription template = Offers.FromKey(ChestKeyPrefix + parts[2]);
            OfferDescription chest = Instantiate(template);
            chest.name = template.name;
            chest._Key = key;
            return chest;
        }
    }
}
