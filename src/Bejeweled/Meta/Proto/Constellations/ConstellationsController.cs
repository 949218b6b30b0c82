/*
 * Reads the player's pending stars and current constellation and sub-constellation indexes from
 * the ConstellationData persistable. The data is fetched anew on every property read, so changes
 * to it show at once.
 */
using Bejeweled.Persistence;

namespace Bejeweled.Meta.Proto.Constellations
{
    /// <summary>
    /// The local player's constellation progress, kept in the saved ConstellationData.
    /// </summary>
    public class ConstellationsController
    {
        private static ConstellationData Data
        {
            get { return GamePersistableManager.GetPersistable<ConstellationData>(null); }
        }

        public int pendingStarCount
        {
            get { return Data.PendingStars; }
        }

        public int currentConstellationIndex
        {
            get { return Data.CurrentConstellationIndex; }
        }

        public int currentSubConstellationIndex
        {
            get { return Data.CurrentSubConstellationIndex; }
        }
    }
}
