/*
 * Fills a grid with chest offers. Initialize must run before Refresh: it grants the store-chest
 * unlockable once the main campaign's highest completed level reaches ChestUnlockLevel, and caches
 * whether chests are unlocked. Refresh destroys the previous cells. When unlocked, it makes one
 * chest cell per StoreItems slot, reusing a chest string saved earlier that day or building and
 * saving a new one. When locked, it shows the locked panel instead of the grid and timer. Every
 * cell's confirmation result is passed on through storeConfirmed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Bejeweled;

#pragma warning disable 0649
public class StoreChestsPage : MonoBehaviour
{
    public GridLayoutGroup CellGrid;
    public GameObject StoreCellPrefab;
    public StoreItem[] StoreItems;
    [SerializeField]
    public GameObject Timer;
    [SerializeField]
    public GameObject storeChestLocked;
    [SerializeField]
    private int ChestUnlockLevel;
    private bool unlockChests;
    /// <summary>
    /// Holds the cells made by the last Refresh so the next one can destroy them.
    /// </summary>
    List<GameObject> allStoreItems = new List<GameObject>();
    public System.Action<StoreConfirmationDialog.Result> storeConfirmed;
    public void Initialize()
    {
        if(App.LocalPlayer.Metagame.GetHighestLevelCompleted(App.LocalPlayer.Metagame.MainCampaign) >= ChestUnlockLevel 
            && !App.LocalPlayer.Profile.GetInventory().IsUnlocked(ConstellationUnlockables.StoreChestUnlockable))
        {
            App.LocalPlayer.Profile.GetInventory().Unlock(ConstellationUnlockables.StoreChestUnlockable);
        }
        unlockChests = App.LocalPlayer.Profile.GetInventory().IsUnlocked(ConstellationUnlockables.StoreChestUnlockable);
    }
    
    public void Refresh(string sourceForMetrics)
    {
        for (int i = 0; i < allStoreItems.Count; ++i)
        {
            Destroy(allStoreItems[i]);
        }
        allStoreItems.Clear();
        if (unlockChests)
        {
            // Read once before the loop. If false, the day is marked after all slots are built, so
            // later refreshes that day reuse the saved strings.
            bool donePreviously = StoreChestManager.instance.HasStoreRefreshedToday();
            for (int i = 0; i < StoreItems.Length; ++i)
            {
                // Only the array's length matters here; each slot's item is replaced by the one
                // parsed from the chest string.
                StoreItem storeItem = StoreItems[i];
                string chestString = string.Empty;
                // A saved string is used only after today's refresh has happened and when the
                // slot's string is not empty; otherwise a new chest is rolled.
                if (donePreviously && !string.IsNullOrEmpty(StoreChestManager.instance.GetOfferString(i)))
                {
                    chestString = StoreChestManager.instance.GetOfferString(i);
                }
                else
                {
                    chestString = BuildChestFromScratch(i);
                }
                storeItem = StoreItem.FromString(chestString);

                GameObject model = StoreCell.Create(StoreCellPrefab, storeItem, false, new StoreConfirmationDialog.OnDialogResultDelegate(OnConfirmation), sourceForMetrics);
                allStoreItems.Add(model);
                // Expects the prefab to carry a StoreChestCell.
                StoreChestCell chestCell = model.GetComponent<StoreChestCell>();
                chestCell.chestNumber = i;
                // Passing false keeps the cell's local layout values so the grid can place it.
                model.transform.SetParent(CellGrid.transform, false);
            }

            if (!donePreviously)
            {
                StoreChestManager.instance.SetStoreChestRefreshDay();
            }
        }
        else
        {
            storeChestLocked.SetActive(true);
            Timer.SetActive(false);
            CellGrid.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks a random color and the slot's tunable, which defaults to "base" when it is missing.
    /// For slot 2 with color Red and no tunable, the result is chest_red_2_base. The slot lands in
    /// the third part, which StoreChestCell.KeyToChest parses as rarity. The string is saved so
    /// refreshes later that day rebuild the same chest.
    /// </summary>
    string BuildChestFromScratch(int slot)
    {
        CharmColor color = CharmColorList.instance.GetRandomCharmColor();
        string chestUpgradeRates = ServerSideTunablesManager.Instance.GetStringProperty("chestStoreItem[" + slot + "]", null);
        if(chestUpgradeRates == null)
        {
            chestUpgradeRates = "base";
        }
        string chestDescriptionString = "chest_" + color.name.ToLower()
                  + "_" + slot + "_" + chestUpgradeRates;
        StoreChestManager.instance.SetOfferString(slot, chestDescriptionString);
        return chestDescriptionString;
    }

    public void OnConfirmation(StoreConfirmationDialog.Result result)
    {
        // Does nothing when no listener is attached.
        storeConfirmed?.Invoke(result);
    }
}
