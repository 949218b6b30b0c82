namespace Bejeweled.Content
{
    /// <summary>
    /// Marks content whose strings are exported for localization.
    /// </summary>
    public interface IStringExporter
    {
    }
}
