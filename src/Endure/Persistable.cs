using System;
using Bejeweled.Persistence;

namespace Endure
{
    /// <summary>
    /// Base of every persistable; T is the derived type. OnDataChanged tells the storages to save.
    /// </summary>
    public abstract class Persistable<T> : IPersistable, IResolvable<T>, PersistableData
    {
        public event Action<IPersistable> DataChanged;

        /// <summary>
        /// True: saved with the engine's serialization rules (its serialized fields). False: with
        /// public fields and public properties.
        /// </summary>
        public virtual bool SupportsUnityJson() { return true; }

        public virtual bool IsSecurityEnabled() { return true; }

        public void OnDataChanged()
        {
            if (DataChanged != null)
            {
                DataChanged(this);
            }
        }
    }
}
