namespace Endure
{
    /// <summary>
    /// Marks a type whose data a PersistableStorage saves and loads.
    /// </summary>
    public interface PersistableData
    {
    }
}
