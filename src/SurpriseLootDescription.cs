using System;
using Bejeweled.Content;

/// <summary>
/// One entry of a loot table: the charm it gives, by name, and its weight in the draw.
/// </summary>
[Serializable]
public class SurpriseLootDescription
{
    public string Item;
    public int Weight;

    public IContentItem LootItem
    {
        get { return CharmList.GetCharmDescription(Item); }
    }
}
