using UnityEngine;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Events;

/// <summary>
/// One charm: its asset name is its id in tags, recents and the inventory.
/// </summary>
public class CharmDescription : ScriptableObject, IInventoryItem
{
    // Asset bundle concept id of the charm's art
    public string largeConceptID;
    public CharmSetDescription setDescription;

    public string Key()
    {
        return name;
    }

    /// <summary>
    /// Adds count of this charm to the local player's inventory, which unlocks it.
    /// </summary>
    public void AwardThisCharm(int count, CharmAwarded.Type source)
    {
        App.LocalPlayer.Profile.GetInventory().AddInventory(this, count);
        App.Instance.EventManager.SendEvent(new CharmAwarded { Charm = name, Count = count, Source = source });
    }
}
