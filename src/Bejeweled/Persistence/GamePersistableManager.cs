/*
 * Keeps one shared instance per persistable type and hands it to callers, creating it on first
 * request and passing it through every registered storage in ascending priority order. Consumers
 * that asked for a type are remembered and told whenever ChangePersistable swaps that type's
 * instance. Initialize must run first: it loads the player ID before anything else, and until then
 * ChangeID does nothing. A real ID change is counted and reported, and every call forwards the old
 * and new ID to each storage.
 */
using System;
using System.Collections.Generic;

namespace Bejeweled.Persistence
{
    public static class GamePersistableManager
    {
        private static ID playerID;
        private static bool _isInitialized = false;

        /// <summary>
        /// One live instance per type; every caller of GetPersistable for that type gets this same
        /// object.
        /// </summary>
        private static Dictionary<Type, IPersistable> _persistables = new Dictionary<Type, IPersistable>();

        // This code is to notify any objects that need to update when the data is changed
        private static Dictionary<Type, List<IPersistableConsumer>> persistableConsumers = new Dictionary<Type, List<IPersistableConsumer>>();

        private static List<PersistableStorage> _storages = new List<PersistableStorage>();
        public static void RegisterStorage(PersistableStorage storage)
        {
            _storages.Add(storage);
            SortStoragesByPriority();
        }

        public static void UnregisterStorage(PersistableStorage storage)
        {
            _storages.Remove(storage);
            SortStoragesByPriority();
        }

        private static void SortStoragesByPriority()
        {
            // Ascending order, so a storage with priority 2 runs before one with priority 5 during
            // creation and ID changes.
            _storages.Sort(delegate (PersistableStorage x, PersistableStorage y) { return x.GetPriority() - y.GetPriority(); });
        }

        public static Dictionary<Type, IPersistable> persistables
        {
            get
            {
                return _persistables;
            }
        }

        public static T GetPersistable<T>(IPersistableConsumer consumer) where T : class, IPersistable, IResolvable<T>, Endure.PersistableData, new()
        {
            Type T_Type = typeof(T);
            if (!_persistables.ContainsKey( T_Type ))
            {
                //We do not already have the DataStore of this type, so create it

                //Create a blank version
                T persistable = Activator.CreateInstance<T>();
                // Chained: each storage gets the previous storage's result and may return a
                // different instance, and the last result is the one stored.
                for (int i = 0; i < _storages.Count; i++)
                {
                    //Trigger any necessary methods
                    persistable = _storages[i].HandleNewPersistableCreated(persistable);
                }
                // Only reached the first time a type is requested; later calls return the stored
                // instance without running the storages again.
                _persistables[ T_Type ] = persistable;
            }

            // Registered even when the instance already existed, so every caller that passes a
            // consumer hears about later replacements.
            RegisterConsumer<T>(consumer);

            return _persistables[ T_Type ] as T;
        }

        private static void RegisterConsumer<T>(IPersistableConsumer consumer)
        {
            if(consumer == null)
            {
                // Initialize passes null, so requesting without a consumer subscribes nothing.
                return;
            }

            Type T_Type = typeof(T);
            if (!persistableConsumers.ContainsKey(T_Type))
            {
                persistableConsumers[T_Type] = new List<IPersistableConsumer>();
            }

            // A consumer asking twice for the same type is listed once and notified once per
            // change.
            if (!persistableConsumers[T_Type].Contains(consumer))
            {
                persistableConsumers[T_Type].Add(consumer);
            }
        }

        public static void ChangePersistable(Type type, IPersistable persistable)
        {
            // Replaces or adds the instance before notifying, so a consumer that calls
            // GetPersistable inside its handler already gets the new object.
            _persistables[type] = persistable;
            if (persistableConsumers.ContainsKey(type))
            {
                List<IPersistableConsumer> consumers = persistableConsumers[type];
                int len = consumers.Count;
                for (int i = 0; i < len; i++)
                {
                    consumers[i].OnNetworkDataLoaded(type, persistable);
                }
            }
        }

        public static void Initialize()
        {
            //Do this first so we have an idea of what our ID is prior to miscellaneous loading
            playerID = GetPersistable<ID>(null);

            string chkStr = playerID.StringValue; //Forcefully generate ID now while it is looked up first; this will ensure we have an ID when all instances of GetLocalUID are called later on
            _isInitialized = true;
        }

        public static void ChangeID(string newID)
        {
            // Called before Initialize, playerID is unset, so the call is ignored entirely.
            if (!_isInitialized)
                return;

            string oldID = playerID.StringValue;
            // An unchanged ID is neither counted nor reported, but the storages below still get
            // HandleChangeID with equal old and new values.
            if (oldID != newID)
            {
                playerID.SetID(newID);
                playerID.timesIDChanged++;
                ReportSaveIDChanged(newID, playerID.timesIDChanged);
            }

            // Distribute new ID.
            for (int i = 0; i < _storages.Count; i++)
            {
                _storages[i].HandleChangeID(oldID, newID);
            }
        }

        public static void RevertToGUID()
        {
            // GeneratedID is the platform GUID, fetched once and cached by ID, so this switches
            // back to that cached value.
            ChangeID(playerID.GeneratedID);
        }

        private static void ReportSaveIDChanged(string newID, int timesChanged)
        {
            CopernicusObject.instance.ReportUIBehavior(SourceNames.Persistence, "Save ID Changed", newID, timesChanged.ToString());
        }

        public static ID PlayerID { get { return playerID; } }
    }
}
