namespace Bejeweled.Content
{
    /// <summary>
    /// A permanent upgrade; the inventory counts how many the player owns.
    /// </summary>
    public class UpgradeItem : InventoryItem
    {
        public int _MaximumAllowed;

        public int MaximumAllowed()
        {
            return _MaximumAllowed;
        }
    }
}
