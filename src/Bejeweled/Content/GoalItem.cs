using System;

namespace Bejeweled.Content
{
    /// <summary>
    /// One goal of a level.
    /// </summary>
    [Serializable]
    public class GoalItem
    {
    }
}
