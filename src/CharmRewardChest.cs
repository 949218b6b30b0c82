using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chest of one charm color: its art by rarity; the color holds the loot tables.
/// </summary>
public class CharmRewardChest : ScriptableObject
{
    public string colorName;
    public List<Sprite> raritySprites;

    public CharmColor chestColor
    {
        get { return CharmColorList.instance.GetCharmColor(colorName); }
    }
}
