/*
 * Describes one constellation as a ScriptableObject asset: its key, text, icons, prefabs, rewards
 * and first-use dialog sequences, plus cached star counts per sub constellation. Concept ids are
 * built from _Key, while localization string ids are built from the Unity asset name, so renaming
 * the asset changes which localized strings are looked up. CacheStarCounts fills the serialized
 * counts from a ConstellationController, and progress code reads them through
 * ConstellationStarCount and GetSubConstellationStarCount.
 */
using System.Collections.Generic;
using Bejeweled.Ui;
using UnityEngine;

namespace Bejeweled.Content.Proto.Constellations
{
    public class ConstellationDescription : ScriptableObject, IContentItem, IStringExporter
    {
        public string _Key;
        public string _Name;
        public string _Riddle;
        public string _Description;
        public Texture2D _SmallIcon;
        public Texture2D _LargeIcon;
        public ConstellationLoader ConstellationPrefab;
        public GameObject CompleteDialogPrefab;
        public List<ScriptableObject> UnlockableItems;
        public RewardPack[] SubConstellationRewards;
        public RewardPack ConstellationCompleteRewards;
        public CounterDescription UnlockableCounter;
        public int SortOrderValue;
        public DialogSequence FUEToTriggerOnComplete;
        public bool DoesFUEOnCompleteCloseConstellations;
        public DialogSequence[] SubConstellationUnlockFUEs;
        public string ConstellationIntroTitle;
        public string ConstellationIntroText;
        public string ConstellationCompleteTitle;
        public string ConstellationCompleteText;

        /// <summary>
        /// Built from _Key; for a key of "k" this returns "k_CompleteDialog".
        /// </summary>
        public string CompleteDialogConceptId()
        {
            return Key() + "_CompleteDialog";
        }

        public string BackgroundConceptId()
        {
            return Key() + "_Background";
        }

        public string Key()
        {
            return _Key;
        }

        /// <summary>
        /// Ignores the _Name field: the text comes from the localizer, looked up by the asset name
        /// plus "_Name".
        /// </summary>
        public string Name
        {
            get
            {
                return App.Instance.Localizer.GetLocalizedString(GenerateNameStringID(), null);
            }
        }

        private string GenerateNameStringID()
        {
            // name here is UnityEngine.Object.name, the asset name, not _Name or _Key.
            return name + "_Name";
        }

        private string GenerateRiddleStringID()
        {
            return name + "_Riddle";
        }

        private string GenerateDescriptionStringID()
        {
            return name + "_Description";
        }

        private string GenerateIntroTitleStringID()
        {
            return name + "_Intro_Title";
        }

        private string GenerateIntroTextStringID()
        {
            return name + "_Intro_Text";
        }

        private string GenerateCompleteTitleStringID()
        {
            return name + "_Complete_Title";
        }

        private string GenerateCompleteTextStringID()
        {
            return name + "_Complete_Text";
        }

        #region Star stuff

        [SerializeField]
        private List<int> subConstellationStarCounts;

        [SerializeField]
        private int constellationStarCount;

        /// <summary>
        /// Starts as true, so CacheStarCounts returns at once unless this flag has been set to
        /// false first.
        /// </summary>
        private bool isStarCountCached = true;

        public void CacheStarCounts(ConstellationController constellationController)
        {
            if (isStarCountCached)
            {
                // We only need to cache ones that are stale
                return;
            }

            // Replaces the list with counts taken from the controller's sub constellations, then
            // sums them; counts [5, 7, 8] give constellationStarCount 20.
            subConstellationStarCounts = constellationController.CalculateSubConstellationStarCountsFromPrefab();
            constellationStarCount = 0;
            for (int i = 0; i < subConstellationStarCounts.Count; i++)
            {
                constellationStarCount += subConstellationStarCounts[i];
            }

            isStarCountCached = true;
        }

        public int SubConstellationsCount
        {
            get { return subConstellationStarCounts.Count; }
        }

        /// <summary>
        /// An index past the end returns 0 instead of throwing, but a negative index still throws
        /// from the list indexer.
        /// </summary>
        public int GetSubConstellationStarCount(int index)
        {
            // It's possible that the constellation description is out of date wrt the prefabs. This would be a bug, but protecct against it anyway.
            return index < subConstellationStarCounts.Count ? subConstellationStarCounts[index] : 0;
        }

        /// <summary>
        /// Holds the sum computed by CacheStarCounts and keeps its serialized value until a recache
        /// runs.
        /// </summary>
        public int ConstellationStarCount
        {
            get { return constellationStarCount; }
        }

        #endregion
    }
}
