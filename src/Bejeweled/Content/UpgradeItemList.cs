/*
 * Holds the upgrade item assets that content maps and FromKey search.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    public class UpgradeItemList : ScriptableObject, IContentList<UpgradeItem>
    {
        public List<UpgradeItem> AllItems;

        public List<UpgradeItem> Items()
        {
            return AllItems;
        }
    }
}
