using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    public class LevelDescription : ScriptableObject
    {
        public LevelType levelType;
        public List<GoalItem> Goals;
        public List<LimitItem> Limits;
    }
}
