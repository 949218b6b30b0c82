/*
 * Lets content lookups match an asset by its string key.
 */
namespace Bejeweled.Content
{
    public interface IContentItem
    {
        string Key();
    }
}
