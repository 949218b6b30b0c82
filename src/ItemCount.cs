/*
 * Parses item counts from text as "item:count" pairs, comma-separated for lists; RewardPack groups
 * parsed counts with a silver egg flag.
 */
using System;
using System.Collections.Generic;
using Bejeweled.Content;
using UnityEngine;

[Serializable]
public class ItemCount
{
    public InventoryItem item;
    public int count;

    public static ItemCount FromString(string itemCountString)
    {
        // Text after a second colon is ignored. A missing colon makes splitPair[1] throw, and a
        // non-numeric count makes int.Parse throw. For " x : 3 " the count is 3 and "x" goes to
        // InventoryItem.FromString.
        var splitPair = itemCountString.Split(':');
        return new ItemCount
        {
            item = InventoryItem.FromString(splitPair[0].Trim()),
            count = int.Parse(splitPair[1].Trim()),
        };
    }

    public static ItemCount[] ArrayFromString(string itemCountListString)
    {
        // An empty string still yields one entry, which then fails in FromString.
        var split = itemCountListString.Split(',');
        var array = new ItemCount[split.Length];
        for (int i = 0; i < split.Length; ++i)
        {
            array[i] = FromString(split[i].Trim());
        }
        return array;
    }

    public static List<ItemCount> ListFromString(string itemCountListString)
    {
        var split = itemCountListString.Split(',');
        var list = new List<ItemCount>(split.Length);
        for (int i = 0; i < split.Length; ++i)
        {
            list.Add(FromString(split[i].Trim()));
        }
        return list;
    }
}

[Serializable]
public class RewardPack
{
    public ItemCount[] ItemCounts;
    public bool IncludesSilverEgg;
}
