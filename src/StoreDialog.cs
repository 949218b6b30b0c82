/*
 * Hosts the store's tabbed pages for coins, chests and lives, keeps a coin balance label current
 * and sends UI metrics events. Create shows the dialog through DialogManager, stores the metrics
 * source and selects the coins or chests tab. Start then subscribes to inventory, network-load,
 * daily-timer and page confirmation events and populates each page with that source. OnDestroy
 * removes the inventory, timer and network-load subscriptions. Results from the pages come back to
 * HandleStoreConfirmation, which closes the store or switches to the coins tab.
 */
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is a class representing the store dialog, with tabs for coins, chests and lives.
/// </summary>
public class StoreDialog : Dialog
{

    /// <summary>
    /// These indices go to tabContainer.Select; CoinsTabIndex is also used when a purchase fails
    /// because of insufficient coins.
    /// </summary>
    public const int CoinsTabIndex = 1;
    public const int ChestTabIndex = 2;
    [SerializeField] InventoryItem Currency;
    [SerializeField] Button BuyButton;
    [SerializeField] Button CloseButton;
    [SerializeField] TextMeshProUGUI Title;
    [SerializeField] TextMeshProUGUI BalanceDescription;
    [SerializeField] TextMeshProUGUI CoinBalance;
    /// <summary>
    /// Create writes this after ShowDialog returns, and Start reads it for metrics and page
    /// population.
    /// </summary>
    [System.NonSerialized] public string sourceForMetrics;

    [SerializeField] private TabContainer tabContainer;
    [SerializeField] private StorePage storePage;
    [SerializeField] private StoreChestsPage storeChestsPage;
    [SerializeField] private StoreHeartsPage storeHeartsPage;
	
	/// <summary>
	/// Activated in Close before the base close runs.
	/// </summary>
	[SerializeField] private GameObject inputBlocker;

    public delegate void OnStoreConfirmedEvent(StoreConfirmationDialog.Result result);

    private void Start()
    {
        if (CoinBalance != null)
        {
            CoinBalance.text = App.Localizer.FormatNumber(App.LocalPlayer.Profile.GetInventory().QuantityInInventory(Currency));
        }
        // The matching removals happen in OnDestroy.
        App.LocalPlayer.Profile.GetInventory().OnInventoryChanged += HandleCurrencyOnInventoryChanged;
        App.Instance.EventManager.RegisterListenerForEvent<NetworkDataLoaded>(HandleNetworkDataLoadEvent);
        DailyTimer.OnTimerComplete += HandleDailyTimerComplete;
        App.Instance.EventManager.SendEvent(new UIBehavior
        {
            Source = sourceForMetrics,
            Subtype = "Store",
            Subtype2 = string.Empty,
            EventType = "Open"
        });

        if (App.Instance != null && App.Instance.EventManager != null)
        {
            App.Instance.EventManager.SendEvent<ScreenVeilEnabled>();
        }

        // All three pages route their confirmation results to HandleStoreConfirmation.
        storePage.storeConfirmed += HandleStoreConfirmation;
        storeChestsPage.storeConfirmed += HandleStoreConfirmation;
        storeHeartsPage.OnStoreConfirmed += HandleStoreConfirmation;
        storeChestsPage.Initialize();
        storePage.Populate(sourceForMetrics);
        storeHeartsPage.Populate(sourceForMetrics);
        storeChestsPage.Refresh(sourceForMetrics);

        tabContainer.tabClicked += HandleTabSelected;
    }

    private void HandleTabSelected()
    {
        GameObject tab = tabContainer.GetSelectedTab();

        string subType = "Coins";
        // Any tab that is neither the chests page nor the hearts page is reported as Coins.
        if (tab == storeChestsPage.gameObject)
        {
            subType = "Chests";
        }
        else if (tab == storeHeartsPage.gameObject)
        {
            subType = "Lives";
        }

        App.Instance.EventManager.SendEvent(new UIBehavior
        {
            Source = sourceForMetrics,
            Subtype = "Store",
            Subtype2 = string.Empty,
            EventType = "Select Store Tab " + subType
        });
    }

    private void Awake()
    {
        var manager = DraperManager.instance;
        if (manager != null)
        {
            // Show an ad if appropriate for this placement.
            var placement = "Store";
            manager.ShowPlacement(placement, string.Empty, null, true);
        }
    }

    private void OnDestroy()
    {
        DailyTimer.OnTimerComplete -= HandleDailyTimerComplete;
        // Guards the unsubscribe when the local player no longer exists during teardown.
        if (App.LocalPlayer != null)
        {
            App.LocalPlayer.Profile.GetInventory().OnInventoryChanged -= HandleCurrencyOnInventoryChanged;
        }
        if (App.Instance != null && App.Instance.EventManager != null)
        {
            App.Instance.EventManager.UnregisterListenerForEvent<NetworkDataLoaded>(HandleNetworkDataLoadEvent);
            App.Instance.EventManager.SendEvent<ScreenVeilDisabled>();
        }
    }



    public void HandleStoreConfirmation(StoreConfirmationDialog.Result result)
    {
        // DoNothing and Retry leave the store open and unchanged.
        if (result == StoreConfirmationDialog.Result.DismissStore)
        {
            Destroy(gameObject);
        }
        else if (result == StoreConfirmationDialog.Result.ShowCoinsTab)
        {
            tabContainer.Select(CoinsTabIndex);
        }
    }
    
    private void HandleCurrencyOnInventoryChanged(IInventoryItem inventoryType, int newQuanity)
    {
        // Only changes to the configured Currency item update the label; other inventory changes
        // are ignored.
        if (inventoryType == Currency && CoinBalance != null)
        {
            CoinBalance.text = App.Localizer.FormatNumber(newQuanity);
        }
    }

    private void HandleNetworkDataLoadEvent(NetworkDataLoaded param)
    {
        // Re-reads the balance after network data loads, reusing the inventory-change handler to
        // format it.
        HandleCurrencyOnInventoryChanged(Currency, App.LocalPlayer.Profile.GetInventory().QuantityInInventory(Currency));
    }
    
    public void HandleSkipOnClickCallback()
    {
        // Sends the Close metrics event before closing.
        App.Instance.EventManager.SendEvent(new UIBehavior
        {
            Source = sourceForMetrics,
            Subtype = "Store",
            Subtype2 = string.Empty,
            EventType = "Close"
        });
        Close();
    }

    protected override void Close()
    {
        inputBlocker.SetActive(true);
        base.Close();
    }

    private void HandleDailyTimerComplete()
    {
        storeChestsPage.Refresh(sourceForMetrics);
    }

    public static GameObject Create(GameObject template, IOffer offer, string sourceForMetrics = "", bool showCoinTab = true)
    {
        GameObject dialog = DialogManager.Instance.ShowDialog(template, null);

        if (dialog != null)
        {
            StoreDialog storeDialog = dialog.GetComponent<StoreDialog>();
            if (storeDialog != null)
            {
                storeDialog.sourceForMetrics = sourceForMetrics;
                // This runs before the dialog's Start, so HandleTabSelected is not yet subscribed
                // for this initial selection.
                storeDialog.tabContainer.Select(showCoinTab ? CoinsTabIndex : ChestTabIndex);
            }
        }
        return dialog;
    }

}
