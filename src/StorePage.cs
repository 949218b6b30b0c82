/*
 * Fills a grid with one store cell per configured StoreItem, or shows a localized error when the
 * store cannot be reached. While a sale is active and the server tunable "saleTag" is true, each
 * item may be swapped for a sale item read from a per-index tunable. In that case the original
 * quantity is shown as a slashed price. While enabled, the heartbeat updates the sale countdown
 * text each second. Purchase confirmations from the cells are passed on to storeConfirmed.
 */
using Bejeweled.impl;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorePage : MonoBehaviour
{
    public GridLayoutGroup CellGrid;
    public GameObject StoreCellPrefab;
    public StoreItem[] StoreItems;
    public Action<StoreConfirmationDialog.Result> storeConfirmed;

    [SerializeField] private TextMeshProUGUI storeErrorText;
    [SerializeField] private Bejeweled.impl.SSTTimerActivationCriterion saleActivationCriteria;
    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private GameObject timerTag;

    void OnEnable()
    {
        // Init runs on every enable, before the heartbeat starts querying the criterion.
        saleActivationCriteria.Init();
        Bejeweled.App.Instance.Heartbeat.OnHeartbeatPerSecond += OnHeartbeatUpdate;
    }

    void OnDisable()
    {
        Bejeweled.App.Instance.Heartbeat.OnHeartbeatPerSecond -= OnHeartbeatUpdate;
    }

    public void Populate(string sourceForMetrics)
    {
        // A null key means the store is usable; any other value is the error text to show.
        string error_loc_key = GetStoreConnectionErrorLocalizationKey();
        if (error_loc_key == null)
        {
            storeErrorText.gameObject.SetActive(false);

            string slashedValueText = string.Empty;
            for (int i = 0; i < StoreItems.Length; ++i)
            {
                // Reset for each item so one cell's slashed value never carries over to the next.
                slashedValueText = string.Empty;
                StoreItem storeItem = StoreItems[i];

                if (saleActivationCriteria.IsActive() && ServerSideTunablesManager.Instance.GetBoolProperty("saleTag", false))
                {
                    timerTag.SetActive(true);
                    // Example: index 2 reads "coinStoreItem[2]". A missing key returns null, and
                    // the configured item is kept with no slashed price.
                    string tunableSaleItem = ServerSideTunablesManager.Instance.GetStringProperty("coinStoreItem[" + i + "]", null);
                    if (tunableSaleItem != null)
                    {
                        // Read before the swap below, so the slashed text is the first inventory
                        // quantity of the configured offer, not of the sale item.
                        slashedValueText = Bejeweled.App.Localizer.FormatNumber(storeItem.offer.InventoryItems[0].Quantity);
                        storeItem = StoreItem.FromString(tunableSaleItem);
                    }
                }
                else
                {
                    timerTag.SetActive(false);
                }
                GameObject storeCellObject = StoreCell.Create(StoreCellPrefab, storeItem, true, OnConfirmation, sourceForMetrics);
                TextMeshProUGUI slashedTextField = storeCellObject.GetComponent<StoreCell>().ItemSlashedPrice;
                // Cells with no sale replacement hide the slashed field entirely.
                if (string.IsNullOrEmpty(slashedValueText))
                {
                    slashedTextField.gameObject.SetActive(false);
                }
                else
                {
                    slashedTextField.gameObject.SetActive(true);
                    slashedTextField.SetText(slashedValueText);
                }

                // Passing false keeps the cell's local values, so the grid layout can place it.
                storeCellObject.transform.SetParent(CellGrid.transform, false);
            }
        }
        else
        {
            // In the error case no cells are created.
            Bejeweled.App.Localizer.UpdateTextWithLocalizedString(storeErrorText, error_loc_key, null);
            storeErrorText.gameObject.SetActive(true);
        }
    }

    public void OnConfirmation(StoreConfirmationDialog.Result result)
    {
        if (storeConfirmed != null)
        {
            storeConfirmed(result);
        }
    }

    private const string DESCRIPTION_FAILED_NO_NETWORK = "StoreConfirmationDialogFailNoNetwork";
    private const string DESCRIPTION_FAILED_NO_SYNERGY = "StoreConfirmationDialogFailNoSynergy";

    private string GetStoreConnectionErrorLocalizationKey()
    {
        // When the fake purchase loop is enabled, every check is skipped and the store always
        // populates.
        if (!MTXDecider.GetInstance().IsFakePurchaseLoopEnabled())
        {
            // Checks run in order: device reachability gives the no-network key, then network
            // component status and service readiness both give the second key.
            if (!Bejeweled.App.Instance.PlugIns.IsNetworkReachable())
            {
                return DESCRIPTION_FAILED_NO_NETWORK;
            }
            else if (NimbleBridge_Network.GetComponent().GetNetworkStatus() != NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_OK)
            {
                return DESCRIPTION_FAILED_NO_SYNERGY;
            }
            else if (!MTXDecider.GetInstance().IsServiceReady())
            {
                return DESCRIPTION_FAILED_NO_SYNERGY;
            }
        }
        return null;
    }

    private void OnHeartbeatUpdate()
    {
        // While the sale is inactive the timer text is left as it was.
        if (saleActivationCriteria.IsActive())
        {
            System.TimeSpan timeRemaining = saleActivationCriteria.GetTimeRemaining();
            int hours = timeRemaining.Hours + (timeRemaining.Days * 24); // Don't format as days, client expects endless hours
            string endTime = string.Format("{0:00}:{1:00}:{2:00}", hours, timeRemaining.Minutes, timeRemaining.Seconds);
            Bejeweled.App.Localizer.UpdateTextWithString(timerText, endTime);
        }
    }
}
