/*
 * Holds the loss description assets that LossDescriptions binds and FromKey searches by key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    public class LossDescriptionList : ScriptableObject, IContentList<LossDescription>
    {
        public List<LossDescription> AllItems;

        public List<LossDescription> Items()
        {
            return AllItems;
        }
    }
}
