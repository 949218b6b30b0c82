/// <summary>
/// Chests handed out to the player; each shown chest is described by a TreasureChestInstance.
/// </summary>
public static class TreasureChestSpawner
{
    public class TreasureChestInstance
    {
        /// <summary>
        /// The localization ids of the chest rarities, by rarity.
        /// </summary>
        public static readonly string[] rarityStringIDs = { "ChestRarityCommon", "ChestRarityRare", "ChestRarityEpic" };

        public CharmRewardChest chestDescription;
        public int rarity;
        public bool inInventory;
        public bool fueChest;
        /// <summary>
        /// A chest on sale in the store: only shown, never opened in place.
        /// </summary>
        public bool inStore;
    }
}
