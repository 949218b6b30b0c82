namespace Bejeweled.Content
{
    /// <summary>
    /// Content the player's inventory can hold; it is kept under its Key().
    /// </summary>
    public interface IInventoryItem : IContentItem
    {
    }
}
