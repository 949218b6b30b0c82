/*
 * Tests the game's persistence manager: registering storages, fetching persistables, switching
 * player IDs and reloading saved data. The manager is static, so the constructor resets the engine
 * loop and Dispose unregisters every storage a test recorded in storages and clears the cached
 * persistables. This keeps registrations and cached instances from leaking into later tests. Start
 * mirrors app start-up by registering a local storage and then calling Initialize, and tests that
 * need saving call it first. RecordingStorage and Consumer are probes that log what the manager
 * passes to storages and consumers.
 */
using System;
using System.Collections.Generic;
using Bejeweled.Persistence;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PersistenceTests : IDisposable
    {
        /// <summary>
        /// Minimal persistable with one counter, used to check whether a value survives an ID
        /// change, a revert or a fresh load.
        /// </summary>
        public class Progress : Endure.Persistable<Progress>
        {
            public int stars;
        }

        /// <summary>
        /// Logs every creation it is offered as a (priority, persistable) pair in a list shared by
        /// all instances, so a test can read the order storages were asked in. When replaces is
        /// true it returns a new instance, which lets a test tell whose result the manager kept.
        /// </summary>
        private class RecordingStorage : PersistableStorage
        {
            private readonly int priority;
            private readonly bool replaces;
            private readonly List<KeyValuePair<int, object>> seen;

            public RecordingStorage(int priority, bool replaces, List<KeyValuePair<int, object>> seen)
            {
                this.priority = priority;
                this.replaces = replaces;
                this.seen = seen;
            }

            public override int GetPriority() { return priority; }

            public override T HandleNewPersistableCreated<T>(T persistable)
            {
                seen.Add(new KeyValuePair<int, object>(priority, persistable));
                // In the priority test the replacement returned here is what the next storage
                // receives, so a later storage sees the earlier one's choice.
                return replaces ? new T() : persistable;
            }

            public override void HandleChangeID(string oldID, string newID) { }
        }

        /// <summary>
        /// Keeps only the most recent OnNetworkDataLoaded call, so a null received means the
        /// manager never reported new data to this consumer.
        /// </summary>
        private class Consumer : IPersistableConsumer
        {
            public Type type;
            public IPersistable received;

            public void OnNetworkDataLoaded(Type type, IPersistable newData)
            {
                this.type = type;
                received = newData;
            }
        }

        /// <summary>
        /// Every storage a test registers must be added here, or Dispose will not unregister it and
        /// it stays registered in the static manager for the next test.
        /// </summary>
        private readonly List<PersistableStorage> storages = new List<PersistableStorage>();

        public PersistenceTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            foreach (PersistableStorage storage in storages)
            {
                GamePersistableManager.UnregisterStorage(storage);
            }
            // Emptying the cache forces the next GetPersistable to create or load a fresh instance
            // instead of returning one from an earlier test.
            GamePersistableManager.persistables.Clear();
        }

        // What the app's start does.
        private LocalPersistableStorage Start()
        {
            LocalPersistableStorage storage = new LocalPersistableStorage();
            // Recorded so Dispose unregisters it when the test ends.
            storages.Add(storage);
            GamePersistableManager.RegisterStorage(storage);
            GamePersistableManager.Initialize();
            return storage;
        }

        [Fact]
        public void GetPersistableCreatesOnceThroughTheStoragesInPriorityOrder()
        {
            List<KeyValuePair<int, object>> seen = new List<KeyValuePair<int, object>>();
            // Registered as 5 then 1, yet seen records 1 then 5, so the manager visits storages by
            // ascending priority value, not by registration order.
            storages.Add(new RecordingStorage(5, false, seen));
            storages.Add(new RecordingStorage(1, true, seen));
            storages.ForEach(GamePersistableManager.RegisterStorage);

            Progress first = GamePersistableManager.GetPersistable<Progress>(null);
            // The second call is served from the cache: seen stays at two entries, so no storage
            // is asked again.
            Progress again = GamePersistableManager.GetPersistable<Progress>(null);

            Assert.Same(first, again);
            Assert.Equal(new[] { 1, 5 }, seen.ConvertAll(s => s.Key));
            // seen[0] is the original instance given to the priority-1 storage, which replaced it.
            // seen[1] is that replacement handed to priority 5, which kept it, so it is the
            // instance returned.
            Assert.Same(first, seen[1].Value);
            Assert.NotSame(first, seen[0].Value);
        }

        [Fact]
        public void ChangeIDLoadsTheOtherPlayersDataAndTellsTheConsumer()
        {
            Start();
            Consumer consumer = new Consumer();
            Progress guest = GamePersistableManager.GetPersistable<Progress>(consumer);
            guest.stars = 3;
            guest.OnDataChanged();

            // The switch to "1000" finds no saved data, and the consumer is not notified, as the
            // null check shows.
            GamePersistableManager.ChangeID("1000");
            Assert.Null(consumer.received);
            // These 7 stars are saved under "1000", not under the generated ID that still holds 3.
            guest.stars = 7;
            guest.OnDataChanged();
            // Reverting loads the generated ID's data. The consumer receives a new Progress with
            // the guest's 3 stars, and the cache now returns that same instance.
            GamePersistableManager.RevertToGUID();

            Progress loaded = Assert.IsType<Progress>(consumer.received);
            Assert.Equal(typeof(Progress), consumer.type);
            Assert.Equal(3, loaded.stars);
            Assert.Same(loaded, GamePersistableManager.GetPersistable<Progress>(null));
        }

        [Fact]
        public void ChangeIDToANewIDCountsAndReportsTheChange()
        {
            Start();

            GamePersistableManager.ChangeID("1000");
            // Repeating the current ID is a no-op: timesIDChanged stays 1 and no second report is
            // made.
            GamePersistableManager.ChangeID("1000");

            ID id = GamePersistableManager.PlayerID;
            Assert.Equal("1000", id.StringValue);
            Assert.True(id.IsSocial);
            Assert.Equal(1, id.timesIDChanged);
            // The analytics record carries the new ID and the change count, both as strings.
            Assert.Equal(new[] { "Persistence", "Save ID Changed", "1000", "1" }, CopernicusObject.instance.LastUIBehavior);
        }

        [Fact]
        public void RevertToGUIDGoesBackToTheGeneratedID()
        {
            Start();
            string generated = GamePersistableManager.PlayerID.StringValue;

            GamePersistableManager.ChangeID("1000");
            GamePersistableManager.RevertToGUID();

            // The generated ID equals ID.GetGeneratedGUID, so a revert restores the same GUID
            // rather than making a new one.
            Assert.Equal(ID.GetGeneratedGUID(), generated);
            Assert.Equal(generated, GamePersistableManager.PlayerID.StringValue);
            Assert.False(GamePersistableManager.PlayerID.IsSocial);
        }

        [Fact]
        public void ASavedPersistableIsLoadedAgainByANewStorage()
        {
            LocalPersistableStorage before = Start();
            GamePersistableManager.ChangeID("1000");
            Progress saved = GamePersistableManager.GetPersistable<Progress>(null);
            saved.stars = 5;
            saved.OnDataChanged();

            // A new launch: only PlayerPrefs remain.
            GamePersistableManager.UnregisterStorage(before);
            // The cache is cleared too, so GetPersistable has to read from the new storage instead
            // of returning the old instance.
            GamePersistableManager.persistables.Clear();
            Start();

            Progress loaded = GamePersistableManager.GetPersistable<Progress>(null);
            // Both the chosen ID and its change count were persisted, and loaded is a new object
            // carrying the saved 5 stars.
            Assert.Equal("1000", GamePersistableManager.PlayerID.StringValue);
            Assert.Equal(1, GamePersistableManager.PlayerID.timesIDChanged);
            Assert.NotSame(saved, loaded);
            Assert.Equal(5, loaded.stars);
        }
    }
}
