/*
 * Persists a player's constellation progress and merges conflicting saves. Progress is the
 * constellation index, the sub constellation index within it, the stars earned in that sub
 * constellation, and pending stars not yet shown filling. When a sent save and the server copy
 * disagree, the resolve callback keeps the one further along and adds any star total it would lose
 * as pending stars. It also keeps completion if either side had it. Totals are measured against
 * Constellations.All.Items() and those descriptions' cached star counts.
 */
using Bejeweled.Content;
using Bejeweled.Content.Proto.Constellations;
using Bejeweled.Persistence;
using UnityEngine;

namespace Bejeweled.Meta
{
    public class ConstellationData : BundledPersistable<ConstellationData>
    {
        private const int CURRENT_DATA_VERSION = 2;
        public override int GetCurrentDataVersion()
        {
            return CURRENT_DATA_VERSION;
        }

        /// <summary>
        /// Every field is set by hand after base.Clone, and LevelOverrides goes through
        /// BejUtil.ClonePersistableDictionary rather than plain assignment; a new field belongs
        /// here as well.
        /// </summary>
        public override IBundledPersistable Clone()
        {
            var result = (ConstellationData)base.Clone();

            result.AreConstellationsComplete = AreConstellationsComplete;
            result.CurrentConstellationIndex = CurrentConstellationIndex;
            result.CurrentSubConstellationIndex = CurrentSubConstellationIndex;
            result.CurrentStarCount = CurrentStarCount;
            result.PendingStars = PendingStars;
            result.LevelOverrides = BejUtil.ClonePersistableDictionary<PersistableStringDictionary, string>(LevelOverrides);
            
            return result;
        }

        public PersistableStringDictionary LevelOverrides = new PersistableStringDictionary();

        public bool AreConstellationsComplete;
        public int CurrentConstellationIndex;
        public int CurrentSubConstellationIndex;
        public int CurrentStarCount;
        public int PendingStars;

        /// <summary>
        /// LevelOverrides is converted between its dictionary and list forms by this override and
        /// WriteDictionariesToLists; a new persistable dictionary field needs a call in both.
        /// </summary>
        public override void ReadDictionariesFromLists()
        {
            LevelOverrides.ReadFromLists();
        }

        public override void WriteDictionariesToLists()
        {
            LevelOverrides.WriteToLists();
        }

        public override BundledResolveCallback GetBundledResolveCallback()
        {
            return ConstellationPlayerDataResolve;
        }

        #region Data Resolve

        /// <summary>
        /// Orders progress by constellation index, then sub constellation index, then star count,
        /// and ignores pending stars. For (1, 0, 0) against (0, 5, 9) the result is positive,
        /// because later fields are compared only when earlier ones are equal.
        /// </summary>
        private static int CompareCommitedProgress(ConstellationData left, ConstellationData right)
        {
            int result = left.CurrentConstellationIndex.CompareTo(right.CurrentConstellationIndex);
            if (result == 0)
            {
                result = left.CurrentSubConstellationIndex.CompareTo(right.CurrentSubConstellationIndex);
                if (result == 0)
                {
                    result = left.CurrentStarCount.CompareTo(right.CurrentStarCount);
                }
            }
            return result;
        }

        /// <summary>
        /// Counts stars earned across the whole sequence. Example: earlier constellations with star
        /// counts 20 and 30, CurrentConstellationIndex 2, current sub counts [5, 7],
        /// CurrentSubConstellationIndex 2, CurrentStarCount 3 and PendingStars 4 give 20 + 30 + 5 +
        /// 7 + 3 + 4 = 69. An index greater than the number of descriptions throws in the first
        /// loop, while an index equal to it skips the sub constellation part.
        /// </summary>
        private static int GetTotalStars(ConstellationData constellationData)
        {
            var constellationDescriptions =
                Constellations.All.Items();

            int result = 0;
            for (int i = 0; i < constellationData.CurrentConstellationIndex; ++i)
            {
                ConstellationDescription cd = constellationDescriptions[i];
                result += cd.ConstellationStarCount;
            }

            if (constellationData.CurrentConstellationIndex <
                constellationDescriptions.Count)
            {
                ConstellationDescription cd =
                    constellationDescriptions[constellationData.CurrentConstellationIndex];
                for (int i = 0; i < constellationData.CurrentSubConstellationIndex; ++i)
                {
                    result +=
                        cd.GetSubConstellationStarCount(i);
                }
            }

            result += constellationData.CurrentStarCount;
            result += constellationData.PendingStars;

            return result;
        }

        private static IBundledPersistable ConstellationPlayerDataResolve(IBundledPersistable lastSuccessfulSave,
            IBundledPersistable dataSent, IBundledPersistable dataOnServer)
        {
            var constellationDataSent = dataSent as ConstellationData;
            var constellationDataOnServer = dataOnServer as ConstellationData;

            // Both arguments are cast with as, so each must be a ConstellationData; pending stars
            // only break a tie in committed progress.
            int winningComparison = CompareCommitedProgress(constellationDataSent, constellationDataOnServer);
            if (winningComparison == 0)
            {
                winningComparison = constellationDataSent.PendingStars.CompareTo(constellationDataOnServer.PendingStars);
            }

            ConstellationData resolvedData;
            ConstellationData losingData;
            if (winningComparison > 0)
            {
                // Sent data wins.
                resolvedData = constellationDataSent.Clone() as ConstellationData;
                losingData = constellationDataOnServer;
            }
            else if (winningComparison < 0)
            {
                // Server data wins.
                resolvedData = constellationDataOnServer.Clone() as ConstellationData;
                losingData = constellationDataSent;
            }
            else
            {
                // Tie goes to sent data.
                resolvedData = constellationDataSent.Clone() as ConstellationData;
                losingData = constellationDataOnServer;
            }

            // Example: the winner totals 40 stars and the loser 46, so the winner gains 6 pending
            // stars; a winner with the higher total gets nothing added.
            int totalStarsForWin = GetTotalStars(resolvedData);
            int totalStarsForLoser = GetTotalStars(losingData);

            if (totalStarsForWin < totalStarsForLoser)
            {
                // Give the lost pending stars to the winner so that they will start to fill.
                resolvedData.PendingStars += totalStarsForLoser-totalStarsForWin;
            }

            // If either is complete, then we're complete.
            resolvedData.AreConstellationsComplete = constellationDataSent.AreConstellationsComplete || constellationDataOnServer.AreConstellationsComplete;

            return resolvedData;
        }

        #endregion Data Resolve
    }


}
