using System;
using UnityEngine;

namespace Bejeweled.Content
{
    /// <summary>
    /// One goal of a level: how many of the target the player must reach.
    /// </summary>
    [Serializable]
    public class GoalItem
    {
        public string Target;
        public int Count;
        public Sprite Icon;
    }
}
