using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loot table: one entry is drawn at random, each in proportion to its weight.
/// </summary>
public class SurpriseLootTableDescription : ScriptableObject
{
    public List<SurpriseLootDescription> SurpriseLootTable;

    /// <summary>
    /// Draws an entry. The store passes false and no caller sets the flag, so it has no effect.
    /// </summary>
    public SurpriseLootDescription ChooseReward(bool flag)
    {
        int total = 0;
        foreach (SurpriseLootDescription loot in SurpriseLootTable)
        {
            total += loot.Weight;
        }
        int pick = Random.Range(0, total);
        foreach (SurpriseLootDescription loot in SurpriseLootTable)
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
