using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A charm chest color; its asset name is used, lowercased, in chest keys.
/// </summary>
public class CharmColor : ScriptableObject
{
    /// <summary>
    /// The loot tables of this color's chests, by chest rarity.
    /// </summary>
    public List<SurpriseLootTableDescription> lootTables;
}
