using System.Collections.Generic;

namespace Bejeweled.Persistence
{
    /// <summary>
    /// The player's results in the main campaign: the best stars earned per level index, 0 when
    /// the level was never won.
    /// </summary>
    public class LevelProgress : Endure.Persistable<LevelProgress>
    {
        public List<int> Stars = new List<int>();

        public bool HasWonLevel(int levelIndex)
        {
            return levelIndex < Stars.Count && Stars[levelIndex] > 0;
        }
    }
}
