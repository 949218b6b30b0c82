/*
 * Loads one content list from Resources on first use and builds a singleton map whose underscore
 * fields point at list items, matched by asset name. Instance calls Fill, Fill reads All, and All
 * calls Load. Both caches are cleared when EngineLoop resets, so the next access loads again.
 * FromKey searches by Key() rather than by asset name.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Bejeweled.Content
{
    /// <summary>
    /// Typed access to one content list. The subclass names its list with a private static
    /// ResourceFile, and each private readonly field "_X" receives the list item whose asset name
    /// is "X".
    /// </summary>
    public class GenericContentMap<TMap, TList, TItem>
        where TMap : GenericContentMap<TMap, TList, TItem>, new()
        where TList : ScriptableObject, IContentList<TItem>
        where TItem : ScriptableObject, IContentItem
    {
        private static TMap _instance;
        private static TList _all;

        /// <summary>
        /// A static constructor runs once for each closed generic type, so each map subscribes to
        /// the reset on its own.
        /// </summary>
        static GenericContentMap()
        {
            EngineLoop.Resetting += () =>
            {
                _instance = null;
                _all = null;
            };
        }

        public static TMap Instance
        {
            get
            {
                // The map is stored only after Fill returns, so if Fill throws, _instance stays
                // null and the next access tries again.
                if (_instance == null)
                {
                    TMap map = new TMap();
                    Fill(map);
                    _instance = map;
                }
                return _instance;
            }
        }

        public static TList All
        {
            get
            {
                if (_all == null)
                {
                    // A failed load leaves _all null, so every access retries the load and logs
                    // again.
                    _all = Load();
                }
                return _all;
            }
        }

        /// <summary>
        /// The first item whose Key() equals key, or null.
        /// </summary>
        public static TItem FromKey(string key)
        {
            if (key == null || All == null)
            {
                return null;
            }
            foreach (TItem item in All.Items())
            {
                if (item.Key() == key)
                {
                    return item;
                }
            }
            return null;
        }

        private static TList Load()
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // Looks on the map type first, then on the list type. If neither declares
            // ResourceFile, field is null and GetValue throws.
            FieldInfo field = typeof(TMap).GetField("ResourceFile", flags) ?? typeof(TList).GetField("ResourceFile", flags);
            string file = (string)field.GetValue(null);
            TList list = UnityEngine.Resources.Load<TList>(file);
            if (list == null)
            {
                Debug.LogError("Content list " + file + " could not be loaded");
            }
            return list;
        }

        private static void Fill(TMap map)
        {
            if (All == null)
            {
                return;
            }
            List<TItem> items = All.Items();
            foreach (FieldInfo field in typeof(TMap).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.Name.StartsWith("_"))
                {
                    continue;
                }
                string assetName = field.Name.Substring(1);
                // Matches on the Unity asset name, not Key(), and also on the field's type, so an
                // asset of the wrong type counts as missing; for example, _Life matches only an
                // asset named Life.
                TItem match = items.Find(item => item.name == assetName && field.FieldType.IsInstanceOfType(item));
                if (match == null)
                {
                    Debug.LogWarning(typeof(TMap).Name + " has no item named " + assetName);
                }
                // Writes the field even when match is null; readonly does not stop reflection from
                // setting it.
                field.SetValue(map, match);
            }
        }
    }
}
