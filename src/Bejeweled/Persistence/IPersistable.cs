using System;

namespace Bejeweled.Persistence
{
    public interface IPersistable
    {
        /// <summary>
        /// Raised by OnDataChanged, so the storages can save.
        /// </summary>
        event Action<IPersistable> DataChanged;

        bool SupportsUnityJson();
    }
}
