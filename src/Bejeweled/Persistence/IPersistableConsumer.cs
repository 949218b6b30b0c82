using System;

namespace Bejeweled.Persistence
{
    public interface IPersistableConsumer
    {
        /// <summary>
        /// Called when the persistable of this type is replaced, e.g. by another player's data.
        /// </summary>
        void OnNetworkDataLoaded(Type type, IPersistable newData);
    }
}
