using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Content;
using UnityEngine;

/// <summary>
/// A loot table: one entry is drawn at random, each in proportion to its weight.
/// </summary>
public class SurpriseLootTableDescription : ScriptableObject
{
    public List<SurpriseLootDescription> SurpriseLootTable;

    /// <summary>
    /// Draws an entry; with excludeOwned, entries the player already holds are left out unless
    /// that leaves none.
    /// </summary>
    public SurpriseLootDescription ChooseReward(bool excludeOwned)
    {
        List<SurpriseLootDescription> candidates = SurpriseLootTable;
        if (excludeOwned)
        {
            IPlayerInventory inventory = App.LocalPlayer.Profile.GetInventory();
            candidates = SurpriseLootTable.FindAll(loot => !inventory.IsUnlocked((IInventoryItem)loot.LootItem));
            if (candidates.Count == 0)
            {
                candidates = SurpriseLootTable;
            }
        }

        int total = 0;
        foreach (SurpriseLootDescription loot in candidates)
        {
            total += loot.Weight;
        }
        int pick = Random.Range(0, total);
        foreach (SurpriseLootDescription loot in candidates)
        {
            pick -= loot.Weight;
            if (pick < 0)
            {
                return loot;
            }
        }
        return null;
    }
}
