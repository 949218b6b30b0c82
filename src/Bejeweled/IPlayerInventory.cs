using Bejeweled.Content;

namespace Bejeweled
{
    public delegate void InventoryChangedDelegate(IInventoryItem item, int newQuantity);

    public interface IPlayerInventory
    {
        /// <summary>
        /// Raised after every change of a quantity or an unlock, with the item's new quantity.
        /// </summary>
        event InventoryChangedDelegate OnInventoryChanged;

        int QuantityInInventory(IInventoryItem item);
        bool IsUnlocked(IInventoryItem item);
        void Unlock(IInventoryItem item);
        bool CanSpendInventory(IInventoryItem item, int count = 1);
        void SpendInventory(IInventoryItem item, int count, string reason);
        /// <summary>
        /// Returns the amount added: 0 when nothing was added.
        /// </summary>
        int AddInventory(IInventoryItem item, int amount);
    }
}
