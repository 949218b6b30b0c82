/*
 * Gives named constellation unlockables static access through a sealed content map built on
 * GenericContentMap, whose type arguments tie it to UnlockableItemList as the list asset and
 * UnlockableInventoryItem as the item type. Each public static property reads the matching private
 * readonly field from the single Instance exposed by the base class, so callers write
 * ConstellationUnlockables.CraftingUnlock without holding a reference to the map. Every item
 * follows the same pattern of one field and one property, and a new item needs both.
 */
using Bejeweled.Content;
using Bejeweled.Content.Proto.Constellations;
using UnityEngine;

namespace Bejeweled
{
    public sealed class ConstellationUnlockables : GenericContentMap<ConstellationUnlockables, UnlockableItemList, UnlockableInventoryItem> 
	{
        /// <summary>
        /// Holds the same resource name as UnlockableItemList.ResourceFile.
        /// </summary>
        private static readonly string ResourceFile = "AllConstellationUnlockables_List";

        private readonly UnlockableInventoryItem _CharmsFeatureUnlock;        
        /// <summary>
        /// Every static accessor here dereferences Instance on each read; the property caches
        /// nothing itself.
        /// </summary>
        public static UnlockableInventoryItem CharmsFeatureUnlock
        {
            get{ return Instance._CharmsFeatureUnlock; }            
        }

        private readonly UnlockableInventoryItem _ConstellationsFeatureUnlock;        
        public static UnlockableInventoryItem ConstellationsFeatureUnlock
        {
            get{ return Instance._ConstellationsFeatureUnlock; }            
        }

        private readonly UnlockableInventoryItem _CraftingUnlock;        
        public static UnlockableInventoryItem CraftingUnlock
        {
            get{ return Instance._CraftingUnlock; }            
        }

        private readonly UnlockableInventoryItem _DailyChallengesFeatureUnlock;        
        public static UnlockableInventoryItem DailyChallengesFeatureUnlock
        {
            get{ return Instance._DailyChallengesFeatureUnlock; }            
        }

        private readonly UnlockableInventoryItem _GiftingFeatureUnlock;        
        public static UnlockableInventoryItem GiftingFeatureUnlock
        {
            get{ return Instance._GiftingFeatureUnlock; }            
        }

        private readonly UnlockableInventoryItem _QuestionOfTheDayFeatureUnlock;        
        public static UnlockableInventoryItem QuestionOfTheDayFeatureUnlock
        {
            get{ return Instance._QuestionOfTheDayFeatureUnlock; }            
        }

        private readonly UnlockableInventoryItem _SocialFeatureUnlock;        
        public static UnlockableInventoryItem SocialFeatureUnlock
        {
            get{ return Instance._SocialFeatureUnlock; }            
        }

        /// <summary>
        /// Named Unlockable rather than FeatureUnlock, unlike the other entries, so callers must
        /// use this exact name.
        /// </summary>
        private readonly UnlockableInventoryItem _StoreChestUnlockable;        
        public static UnlockableInventoryItem StoreChestUnlockable
        {
            get{ return Instance._StoreChestUnlockable; }            
        }

        private readonly UnlockableInventoryItem _SurpriseChickenFeatureUnlock;        
        public static UnlockableInventoryItem SurpriseChickenFeatureUnlock
        {
            get{ return Instance._SurpriseChickenFeatureUnlock; }            
        }

    }
}
