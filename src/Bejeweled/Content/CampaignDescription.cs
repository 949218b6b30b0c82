using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    /// <summary>
    /// An ordered run of levels; the index in AllLevelDescriptions is the level's index.
    /// </summary>
    public class CampaignDescription : ScriptableObject
    {
        public bool ResetProgressionOnLoss;
        public List<LevelDescription> AllLevelDescriptions;
    }
}
