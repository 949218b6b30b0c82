/*
 * Keeps item counts and unlock keys in the current PlayerProfileData, read afresh on every call.
 * Every quantity change goes through SetQuantity, which writes the count, calls OnDataChanged and
 * then raises OnInventoryChanged with the new count. Unlock does the same without touching any
 * count.
 */
using Bejeweled.Content;
using Bejeweled.Persistence;

namespace Bejeweled.Meta
{
    /// <summary>
    /// The local player's item counts and unlocks, saved in PlayerProfileData. Holding an item
    /// once unlocks it for good.
    /// </summary>
    public class PlayerInventory : IPlayerInventory
    {
        public event InventoryChangedDelegate OnInventoryChanged;

        public int QuantityInInventory(IInventoryItem item)
        {
            return (int)PlayerProfileData.Get(PlayerProfileData.Current.Inventory, item.Key());
        }

        public bool IsUnlocked(IInventoryItem item)
        {
            return PlayerProfileData.Current.Unlocked.Contains(item.Key());
        }

        public void Unlock(IInventoryItem item)
        {
            PlayerProfileData data = PlayerProfileData.Current;
            // Unlocking an item twice does nothing and raises no event.
            if (data.Unlocked.Contains(item.Key()))
            {
                return;
            }
            data.Unlocked.Add(item.Key());
            data.OnDataChanged();
            Changed(item);
        }

        public bool CanSpendInventory(IInventoryItem item, int count = 1)
        {
            return QuantityInInventory(item) >= count;
        }

        /// <summary>
        /// Spends nothing when the player holds fewer than count.
        /// </summary>
        public void SpendInventory(IInventoryItem item, int count, string reason)
        {
            // For example, a player holding 3 who spends 5 keeps 3, and no event is raised.
            if (!CanSpendInventory(item, count))
            {
                return;
            }
            SetQuantity(item, QuantityInInventory(item) - count);
        }

        public int AddInventory(IInventoryItem item, int amount)
        {
            // A null item, or a zero or negative amount, changes nothing and reports 0 added.
            if (item == null || amount <= 0)
            {
                return 0;
            }
            PlayerProfileData data = PlayerProfileData.Current;
            // The unlock made here gets no OnDataChanged or event of its own; the SetQuantity call
            // below covers both.
            if (!data.Unlocked.Contains(item.Key()))
            {
                data.Unlocked.Add(item.Key());
            }
            SetQuantity(item, QuantityInInventory(item) + amount);
            // For example, adding 2 to 5 stores 7 and returns 2; nothing caps the amount.
            return amount;
        }

        private void SetQuantity(IInventoryItem item, int quantity)
        {
            PlayerProfileData data = PlayerProfileData.Current;
            PlayerProfileData.Set(data.Inventory, item.Key(), quantity);
            data.OnDataChanged();
            Changed(item);
        }

        private void Changed(IInventoryItem item)
        {
            // Raised only when a listener is attached, and the count passed is read back after the
            // write.
            if (OnInventoryChanged != null)
            {
                OnInventoryChanged(item, QuantityInInventory(item));
            }
        }
    }
}
