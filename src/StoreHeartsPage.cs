/*
 * Fills the store's lives tab with purchase cells, or shows a localized connection error instead.
 * Populate first asks GetStoreConnectionErrorLocalizationKey for an error key. With no error, it
 * adds one heart-upgrade cell while the player is below the upgrade limit, plus one cell per
 * configured infinite-hearts item, each of which a server tunable may replace. Cells report their
 * results through OnConfirmation, which forwards them on the OnStoreConfirmed event.
 */
using Bejeweled;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreHeartsPage : MonoBehaviour
{
    /// <summary>
    /// These keys match StoreConfirmationDialog's and are used here as the error text key.
    /// </summary>
    private const string DESCRIPTION_FAILED_NO_NETWORK = "StoreConfirmationDialogFailNoNetwork";
    private const string DESCRIPTION_FAILED_NO_SYNERGY = "StoreConfirmationDialogFailNoSynergy";

    [SerializeField] private GridLayoutGroup CellGrid;
    [SerializeField] private GameObject StoreCellPrefab;
    [SerializeField] private GameObject InfiniteStoreCellPrefab;
    [SerializeField] private StoreItem[] StoreItems;
    [SerializeField] private TextMeshProUGUI storeErrorText;

    /// <summary>
    /// Starts with an empty handler, so OnConfirmation can raise the event even when nothing has
    /// subscribed.
    /// </summary>
    public event StoreDialog.OnStoreConfirmedEvent OnStoreConfirmed = resultArg =>
    {
        // By default, do nothing in response to store confirmation:
    };

    public void Populate(string sourceForMetrics)
    {
        string offerError = GetStoreConnectionErrorLocalizationKey();

        if (offerError == null)
        {
            storeErrorText.gameObject.SetActive(false);

            // Normal hearts:
            var heartsCount = App.LocalPlayer.Profile.GetInventory().QuantityInInventory(UpgradeItems.HeartUpgrade);
            // For example, with a maximum of 5 and 2 owned, 3 remain and one upgrade cell is
            // offered; at the maximum no cell is added.
            var remainingHearts = UpgradeItems.HeartUpgrade.MaximumAllowed() - heartsCount;
            if (remainingHearts > 0)
            {
                // The tunable key is indexed by the owned count, so with 2 upgrades the lookup is
                // heartUpgradeItem[2].
                string one_time_hearts_offer = ServerSideTunablesManager.Instance.GetStringProperty(
                    "heartUpgradeItem[" + heartsCount + "]",
                    null);

                if (string.IsNullOrEmpty(one_time_hearts_offer))
                {
                    // Fallback offer key: with 2 upgrades it becomes heart_8.
                    one_time_hearts_offer = "heart_" + (heartsCount + 6);
                }

                StoreItem heartStoreItem = StoreItem.FromString(one_time_hearts_offer);
                if (heartStoreItem != null)
                {
                    // Always labelled BestValue, replacing any upsell type parsed from the string.
                    heartStoreItem.upsellType = StoreItem.UpsellType.BestValue;
                    GameObject storeCell = StoreCell.Create(
                        StoreCellPrefab,
                        heartStoreItem,
                        false,
                        OnConfirmation,
                        sourceForMetrics);
                    storeCell.transform.SetParent(CellGrid.transform, false);

                    var cell = storeCell.GetComponent<StoreCell>();
                    cell.SubtypeOverride = "Lives";
                }
            }

            // Infinite hearts:
            if (StoreItems != null)
            {
                for (int i = 0; i < StoreItems.Length; i++)
                {
                    StoreItem item = StoreItems[i];

                    // A null tunable keeps the serialized item, while an empty string makes
                    // FromString return null and skips this slot.
                    var storeItemToUse = ServerSideTunablesManager.Instance.GetStringProperty(
                        "infiniteHeartsStoreItem[" + i + "]",
                        null);
                    if (storeItemToUse != null)
                    {
                        item = StoreItem.FromString(storeItemToUse);
                    }

                    if (item != null)
                    {
                        GameObject storeCell = StoreCell.Create(
                            InfiniteStoreCellPrefab,
                            item,
                            false,
                            OnConfirmation,
                            sourceForMetrics);
                        storeCell.transform.SetParent(CellGrid.transform, false);

                        var cell = storeCell.GetComponent<StoreCell>();
                        cell.SubtypeOverride = "Lives";
                    }
                }
            }
        }
        else
        {
            // Could not connect to the store - hide all of the items and let the player know what's wrong:
            App.Localizer.UpdateTextWithLocalizedString(storeErrorText, offerError);
            storeErrorText.gameObject.SetActive(true);
        }
    }

    public void OnConfirmation(StoreConfirmationDialog.Result result)
    {
        OnStoreConfirmed(result);
    }

    private string GetStoreConnectionErrorLocalizationKey()
    {
        // When the fake purchase loop is enabled, every connection check is skipped and no error
        // is reported.
        if (!MTXDecider.GetInstance().IsFakePurchaseLoopEnabled())
        {
            // Check client and service connections:
            if (!App.Instance.PlugIns.IsNetworkReachable())
            {
                return DESCRIPTION_FAILED_NO_NETWORK;
            }

            // Checks run in order: device reachability, then network status, then service
            // readiness, and the first failure decides the key.
            if (NimbleBridge_Network.GetComponent().GetNetworkStatus()
                != NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_OK)
            {
                return DESCRIPTION_FAILED_NO_SYNERGY;
            }

            if (!MTXDecider.GetInstance().IsServiceReady())
            {
                return DESCRIPTION_FAILED_NO_SYNERGY;
            }
        }

        // Everything is OK:
        return null;
    }
}
