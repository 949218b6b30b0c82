/*
 * Loads the charm chest list lazily from a Resources asset and caches it until an engine reset
 * clears the cache, so the next access loads it again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The charm chests, one per charm color.
/// </summary>
public class CharmChestList : ScriptableObject
{
    private const string ResourceFile = "AllCharmChests_List";

    private static CharmChestList _instance;

    public List<CharmRewardChest> chests;

    static CharmChestList()
    {
        EngineLoop.Resetting += () => _instance = null;
    }

    public static CharmChestList instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<CharmChestList>(ResourceFile);
            }
            return _instance;
        }
    }

    public CharmRewardChest GetChestForColor(CharmColor color)
    {
        // Returns the first chest whose color matches, or null when none does.
        return chests.Find(chest => chest.chestColor == color);
    }
}
