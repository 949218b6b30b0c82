/*
 * Holds the boost assets that GenericContentMap loads by resource name and searches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    public class BoostList : ScriptableObject, IContentList<BoostDescription>
    {
        public List<BoostDescription> AllItems;

        public List<BoostDescription> Items()
        {
            return AllItems;
        }
    }
}
