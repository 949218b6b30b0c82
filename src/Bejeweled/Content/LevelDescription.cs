/*
 * Describes a level asset and turns its goals and limits into localized text, using keys built
 * from the asset name, goal targets and limit variables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content
{
    public class LevelDescription : ScriptableObject
    {
        public LevelType levelType;
        public List<GoalItem> Goals;
        public List<LimitItem> Limits;

        public string Title()
        {
            return App.Localizer.GetLocalizedString(name + "_Title");
        }

        /// <summary>
        /// The goals and then the limits as one localized sentence, e.g. "To win: free 3
        /// butterflies in 20 moves."
        /// </summary>
        public string GenerateGoalsAndLimitsString()
        {
            List<string> parts = new List<string>();
            if (Goals != null)
            {
                // All goals join into one comma-separated part, each limit becomes its own part,
                // and the parts join with spaces. A goal with Target X uses key Goal_X with
                // {COUNT} set to its Count.
                parts.Add(string.Join(", ", Goals.ConvertAll(goal => Localized("Goal_" + goal.Target, goal.Count))));
            }
            if (Limits != null)
            {
                parts.AddRange(Limits.ConvertAll(item => Localized("Limit_" + item.Limit.Variable, item.Limit.Value)));
            }
            return App.Localizer.GetLocalizedString("GoalsAndLimits", new Dictionary<string, string> { { "{TEXT}", string.Join(" ", parts) } });
        }

        private static string Localized(string id, int count)
        {
            return App.Localizer.GetLocalizedString(id, new Dictionary<string, string> { { "{COUNT}", count.ToString() } });
        }
    }
}
