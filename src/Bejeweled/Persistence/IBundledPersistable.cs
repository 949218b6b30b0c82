namespace Bejeweled.Persistence
{
    /// <summary>
    /// Merges two conflicting saves of one bundled persistable into the copy to keep.
    /// </summary>
    public delegate IBundledPersistable BundledResolveCallback(IBundledPersistable lastSuccessfulSave, IBundledPersistable dataSent, IBundledPersistable dataOnServer);

    /// <summary>
    /// A persistable that is saved in the player's bundle with the server's copy.
    /// </summary>
    public interface IBundledPersistable
    {
        IBundledPersistable Clone();

        int GetCurrentDataVersion();

        void ReadDictionariesFromLists();

        void WriteDictionariesToLists();

        BundledResolveCallback GetBundledResolveCallback();
    }
}
