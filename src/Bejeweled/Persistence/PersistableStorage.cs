namespace Bejeweled.Persistence
{
    /// <summary>
    /// A place where persistables are saved. GamePersistableManager runs the storages in
    /// ascending priority.
    /// </summary>
    public abstract class PersistableStorage
    {
        public abstract int GetPriority();

        /// <summary>
        /// Gets a new blank persistable; returns it filled with the stored data, or a replacement.
        /// </summary>
        public abstract T HandleNewPersistableCreated<T>(T persistable) where T : class, IPersistable, IResolvable<T>, Endure.PersistableData, new();

        /// <summary>
        /// Called on every ChangeID, even when the ID is the same.
        /// </summary>
        public abstract void HandleChangeID(string oldID, string newID);
    }
}
