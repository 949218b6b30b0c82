namespace Bejeweled.Content
{
    /// <summary>
    /// A feature unlock kept in the inventory: unlocked once the player holds it.
    /// </summary>
    public class UnlockableInventoryItem : InventoryItem
    {
    }
}
