/*
 * Loads and saves persistables with Json.NET. Types that report SupportsUnityJson use a
 * field-based resolver, and the rest use default member handling. New persistables are filled from
 * PlayerPrefs and then hooked to Save. HandleChangeID swaps instances through
 * GamePersistableManager. An engine reset detaches the storage and empties the manager's map.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Bejeweled.Persistence
{
    /// <summary>
    /// Keeps each persistable as JSON in PlayerPrefs, under the current player ID (the ID itself
    /// under one fixed key), and saves it whenever its data changes. On an ID change every
    /// persistable switches to the new player's saved data, or is carried over when that player
    /// has none.
    /// </summary>
    public class LocalPersistableStorage : PersistableStorage
    {
        private const string KeyPrefix = "Persistable.";

        /// <summary>
        /// Replace makes PopulateObject put in new collections and objects instead of merging into
        /// the ones the constructor made, so a list field ends up holding only the saved items.
        /// </summary>
        private static readonly JsonSerializerSettings EngineJson = new JsonSerializerSettings
        {
            ContractResolver = new EngineFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private static readonly JsonSerializerSettings PropertyJson = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public LocalPersistableStorage()
        {
            EngineLoop.Resetting += OnEngineReset;
        }

        public override int GetPriority()
        {
            return 0;
        }

        /// <summary>
        /// Fills the new instance from the JSON saved under its key and keeps the constructor's
        /// values when nothing is saved, then hooks Save so that every later change is written at
        /// once.
        /// </summary>
        public override T HandleNewPersistableCreated<T>(T persistable)
        {
            string key = KeyFor(typeof(T));
            if (PlayerPrefs.HasKey(key))
            {
                JsonConvert.PopulateObject(PlayerPrefs.GetString(key), persistable, SettingsFor(persistable));
            }
            persistable.DataChanged += Save;
            return persistable;
        }

        public override void HandleChangeID(string oldID, string newID)
        {
            if (oldID == newID)
            {
                return;
            }

            // Iterates a copy, so replacements made by ChangePersistable cannot disturb the
            // enumeration.
            foreach (KeyValuePair<Type, IPersistable> entry in new List<KeyValuePair<Type, IPersistable>>(GamePersistableManager.persistables))
            {
                // The ID, and any type the new player has no data for, keeps its current instance,
                // which is written out again through Save.
                if (entry.Value is ID || !PlayerPrefs.HasKey(KeyFor(entry.Key, newID)))
                {
                    Save(entry.Value);
                    continue;
                }

                // Every persistable type needs a public parameterless constructor for this.
                IPersistable loaded = (IPersistable)Activator.CreateInstance(entry.Key);
                JsonConvert.PopulateObject(PlayerPrefs.GetString(KeyFor(entry.Key, newID)), loaded, SettingsFor(loaded));
                // The old instance is unhooked so that it no longer writes over the new one's key.
                entry.Value.DataChanged -= Save;
                loaded.DataChanged += Save;
                GamePersistableManager.ChangePersistable(entry.Key, loaded);
            }
        }

        private void Save(IPersistable persistable)
        {
            string json = JsonConvert.SerializeObject(persistable, SettingsFor(persistable));
            PlayerPrefs.SetString(KeyFor(persistable.GetType()), json);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Example: type Game.Stats for player "42" gives "Persistable.42.Game.Stats"; the ID type
        /// gives KeyPrefix plus its full name, with no player part.
        /// </summary>
        private static string KeyFor(Type type)
        {
            // The ID names the player, so it is kept under one key of its own.
            return type == typeof(ID) ? KeyPrefix + type.FullName : KeyFor(type, GamePersistableManager.PlayerID.StringValue);
        }

        private static string KeyFor(Type type, string playerID)
        {
            return KeyPrefix + playerID + "." + type.FullName;
        }

        private static JsonSerializerSettings SettingsFor(IPersistable persistable)
        {
            return persistable.SupportsUnityJson() ? EngineJson : PropertyJson;
        }

        /// <summary>
        /// Unsubscribes itself first, so a later reset does not reach this unregistered instance.
        /// </summary>
        private void OnEngineReset()
        {
            EngineLoop.Resetting -= OnEngineReset;
            GamePersistableManager.UnregisterStorage(this);
            GamePersistableManager.persistables.Clear();
        }

        /// <summary>
        /// The engine's own rules: its serialized fields only, private [SerializeField] ones too.
        /// </summary>
        private sealed class EngineFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(Serialization.SerializedFields(objectType));
            }

            /// <summary>
            /// Marks each member readable and writable so that private serialized fields can be
            /// both read and set.
            /// </summary>
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
