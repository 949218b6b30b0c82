/*
 * Holds every unlockable inventory item asset for constellations.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content.Proto.Constellations
{
    public class UnlockableItemList : ScriptableObject, IContentList<UnlockableInventoryItem>
    {
        public static readonly string ResourceFile = "AllConstellationUnlockables_List";

        public string CodeGenClass;
        public string CodeGenPath;
        public string CodeGenTemplate;
        public string ContentDirectory;

        public List<UnlockableInventoryItem> AllItems;

        public List<UnlockableInventoryItem> Items()
        {
            // Returns AllItems itself in asset order, unlike ConstellationList, so changing the
            // returned list changes the asset's list.
            return AllItems;
        }
    }
}
