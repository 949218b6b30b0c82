using System.Runtime.Serialization;

namespace Bejeweled.Persistence
{
    /// <summary>
    /// Base of the bundled persistables. Dictionaries are saved as key and value lists: they are
    /// written to the lists before each save and read back after each load.
    /// </summary>
    public abstract class BundledPersistable<T> : Endure.Persistable<T>, IBundledPersistable where T : BundledPersistable<T>, new()
    {
        public virtual int GetCurrentDataVersion()
        {
            return 1;
        }

        /// <summary>
        /// A new T; subclasses copy their fields into it.
        /// </summary>
        public virtual IBundledPersistable Clone()
        {
            return new T();
        }

        public virtual void ReadDictionariesFromLists()
        {
        }

        public virtual void WriteDictionariesToLists()
        {
        }

        /// <summary>
        /// Null: the default merge.
        /// </summary>
        public virtual BundledResolveCallback GetBundledResolveCallback()
        {
            return null;
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            WriteDictionariesToLists();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ReadDictionariesFromLists();
        }
    }
}
