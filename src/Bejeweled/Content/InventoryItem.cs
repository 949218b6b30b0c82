using UnityEngine;

namespace Bejeweled.Content
{
    public class InventoryItem : ScriptableObject, IContentItem, IInventoryItem, IIconItem
    {
        public string _Key;
        public Sprite _Icon;

        public string Key()
        {
            return _Key;
        }

        public Sprite GetIcon()
        {
            return _Icon;
        }

        /// <summary>
        /// The item of InventoryItems with this key, or null.
        /// </summary>
        public static InventoryItem FromString(string key)
        {
            return InventoryItems.FromKey(key);
        }
    }
}
