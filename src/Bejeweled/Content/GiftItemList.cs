/*
 * Holds the gift assets that GiftItems binds by name and FromKey searches by key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    public class GiftItemList : ScriptableObject, IContentList<GiftDescription>
    {
        public List<GiftDescription> AllItems;

        public List<GiftDescription> Items()
        {
            return AllItems;
        }
    }
}
