/*
 * Drives the store dialog through a stepped engine loop and checks what a player would see and
 * own. Each test calls StartApp with a coin balance and optional tunables JSON, builds a store
 * prefab in code with StorePrefab, opens it with OpenStore, and then clicks through tabs, buy
 * buttons and confirmation buttons. Assertions read the visible text, which objects are active,
 * the inventory and the recorded event names. The shared state is the events list filled by
 * listeners registered in StartApp, the dialogs manager that later confirmation and reward dialogs
 * are searched under, and the prefabs folder that holds every template. StartApp always runs
 * before the prefab is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bejeweled;
using Bejeweled.Events;
using Bejeweled.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store: its pages, purchases with coins and real money, and their confirmations.</summary>
    public class StoreTests
    {
        /// <summary>
        /// Tab indices follow the order of tabButtons and tabPages set in StorePrefab: lives,
        /// coins, chests.
        /// </summary>
        private const int LivesTab = 0;
        private const int CoinsTab = 1;
        private const int ChestsTab = 2;

        /// <summary>
        /// Records, in order, each UIBehavior event type plus the veil and coin-spend events, so a
        /// test can compare the whole sequence with one assertion.
        /// </summary>
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// Parent of every template the helpers build. The constructor deactivates it, so the
        /// templates under it are never active in the hierarchy.
        /// </summary>
        private readonly Transform prefabs;
        /// <summary>
        /// Assigned in StartApp. Confirmation and reward-moment dialogs are looked up among its
        /// children.
        /// </summary>
        private DialogManager dialogs;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own loop reset, empty
        /// event list and prefab folder.
        /// </summary>
        public StoreTests()
        {
            EngineLoop.Reset();
            GameObject folder = new GameObject("Prefabs");
            folder.SetActive(false);
            prefabs = folder.transform;
        }

        #region Scene

        /// <summary>
        /// Starts the app with the given tunables JSON (null means none) and grants the starting
        /// coins. Tests choose the balance to pick a case: 0 makes coin purchases run through real
        /// money, 10 is too little for a 500-coin heart upgrade, and 700 covers a 100-coin chest
        /// plus the upgrade.
        /// </summary>
        private void StartApp(int coins, string tunables = null)
        {
            SceneBuilder.StartApp(tunables);
            dialogs = SceneBuilder.Add<DialogManager>("Dialogs");
            Inventory.AddInventory(InventoryItems.Coins, coins);
            EventManager manager = App.Instance.EventManager;
            // UIBehavior events contribute their EventType text, such as "Open", "Close", "Select
            // Store Tab Chests" or "Failed Purchase Pile of coins / $0.99".
            manager.RegisterListenerForEvent<UIBehavior>(e => events.Add(e.EventType));
            manager.RegisterListenerForEvent<ScreenVeilEnabled>(e => events.Add("ScreenVeilEnabled"));
            manager.RegisterListenerForEvent<ScreenVeilDisabled>(e => events.Add("ScreenVeilDisabled"));
            // Tagged with the offer key, so a heart upgrade paid in coins appears as "Spent
            // heart_6".
            manager.RegisterListenerForEvent<VirtualCurrencySpent>(e => events.Add("Spent " + e.Offer.Key()));
        }

        /// <summary>
        /// Read through the local player's profile on every access, so assertions see the balance
        /// as it is at that moment.
        /// </summary>
        private static IPlayerInventory Inventory
        {
            get { return App.LocalPlayer.Profile.GetInventory(); }
        }

        private static TextMeshProUGUI Text(string name, Component parent)
        {
            return SceneBuilder.Add<TextMeshProUGUI>(name, parent);
        }

        /// <summary>
        /// Builds an entry from an offer key. A page shows one cell per entry unless its own rules
        /// add or drop offers.
        /// </summary>
        private static StoreItem Item(string offerKey)
        {
            return new StoreItem { offer = OfferDescription.FromOfferKey(offerKey) };
        }

        /// <summary>
        /// Builds a complete cell template under the prefabs folder with every part the store sets.
        /// The promotion background and both upsell backgrounds start inactive, so a test can tell
        /// which one the store turns on. The in-progress template hangs under the folder, not the
        /// cell.
        /// </summary>
        private T Cell<T>(string name, GameObject confirmation) where T : StoreCell
        {
            T cell = SceneBuilder.Add<T>(name, prefabs);
            cell.ItemIcon = SceneBuilder.Add<Image>("Icon", cell);
            cell.NormalBackground = SceneBuilder.Child("Normal", cell);
            cell.PromotionBackground = SceneBuilder.Child("Promotion", cell, false);
            cell.ItemTitle = Text("Title", cell);
            cell.ItemPrice = Text("Price", cell);
            cell.ItemSlashedPrice = Text("SlashedPrice", cell);
            cell.InProgressPrefab = SceneBuilder.Child("InProgress", prefabs);
            cell.UpsellBadge = SceneBuilder.Add<Image>("Badge", cell);
            cell.UpsellText = Text("UpsellText", cell);
            // BestValue has a text id, so a best-value cell gets a label ("Best value" on the
            // first hearts cell). Sale has none and only swaps the background.
            cell.UpsellConfigurations = new List<StoreCell.UpsellConfiguration>
            {
                new StoreCell.UpsellConfiguration { upsellType = StoreItem.UpsellType.BestValue, upsellTextID = "StoreUpsellBestValue", upsellBackground = SceneBuilder.Child("BestValue", cell, false) },
                new StoreCell.UpsellConfiguration { upsellType = StoreItem.UpsellType.Sale, upsellBackground = SceneBuilder.Child("Sale", cell, false) }
            };
            cell.ConfirmationDialogPrefab = confirmation;
            cell.BuyButton = SceneBuilder.Add<Button>("Buy", cell);
            cell.Coin = SceneBuilder.Child("Coin", cell);
            return cell;
        }

        /// <summary>
        /// Builds the confirmation dialog template and the template for its per-item lines. When an
        /// effect animator is passed, it is parented inactive under the dialog and given a minimum
        /// hold.
        /// </summary>
        private GameObject ConfirmationDialog(Animator effect = null)
        {
            StoreConfirmationDialog dialog = SceneBuilder.Add<StoreConfirmationDialog>("Confirmation", prefabs);
            dialog.CloseButton = SceneBuilder.Add<Button>("Close", dialog).gameObject;
            dialog.ContinueButton = SceneBuilder.Add<Button>("Continue", dialog).gameObject;
            dialog.RetryButton = SceneBuilder.Add<Button>("Retry", dialog).gameObject;
            dialog.Title = Text("Title", dialog);
            dialog.DescriptionSuccess = Text("Success", dialog).gameObject;
            dialog.DescriptionFail = Text("Fail", dialog).gameObject;
            StoreConfirmationCell cell = SceneBuilder.Add<StoreConfirmationCell>("ConfirmationCell", prefabs);
            // Set returns its target, so several fields on the same object can be written in one
            // chain.
            cell.Set("_itemImage", SceneBuilder.Add<Image>("Image", cell)).Set("_countText", Text("Count", cell));
            dialog.StoreConfirmationCellPrefab = cell.gameObject;
            dialog.Set("_cellsTransform", SceneBuilder.Child("Cells", dialog).transform);
            if (effect != null)
            {
                effect.transform.SetParent(dialog.transform, false);
                effect.gameObject.SetActive(false);
                dialog.PurchaseEffectAnimator = effect;
                // With a 1.5 second hold, the last test still shows the old balance one second
                // after the first Continue. One more second, past 1.5, shows the new balance and
                // removes the dialog.
                dialog.Set("animationHoldMinimum", 1.5f);
            }
            return dialog.gameObject;
        }

        /// <summary>The store dialog prefab as the scene holds it: three tabs (lives, coins, chests) over their pages.</summary>
        private GameObject StorePrefab(int chestUnlockLevel = 0, Animator purchaseEffect = null)
        {
            // A single confirmation template is shared by the coin, heart, infinite-lives and
            // chest cells.
            GameObject confirmation = ConfirmationDialog(purchaseEffect);
            StoreDialog store = SceneBuilder.Add<StoreDialog>("Store", prefabs);
            TabContainer tabs = SceneBuilder.Add<TabContainer>("Tabs", store);
            StoreHeartsPage lives = SceneBuilder.Add<StoreHeartsPage>("Lives", tabs);
            StorePage coins = SceneBuilder.Add<StorePage>("Coins", tabs);
            StoreChestsPage chests = SceneBuilder.Add<StoreChestsPage>("Chests", tabs);
            // Both arrays use the same index for a tab and its page, which the tab constants rely
            // on.
            tabs.Set("tabButtons", new[] { SceneBuilder.Add<Button>("LivesTab", tabs), SceneBuilder.Add<Button>("CoinsTab", tabs), SceneBuilder.Add<Button>("ChestsTab", tabs) })
                .Set("tabPages", new[] { lives.gameObject, coins.gameObject, chests.gameObject });
            // The store is given only field values, including an input blocker that starts
            // inactive.
            store.Set("Currency", InventoryItems.Coins).Set("CloseButton", SceneBuilder.Add<Button>("Close", store))
                .Set("CoinBalance", Text("Balance", store)).Set("tabContainer", tabs).Set("storePage", coins)
                .Set("storeChestsPage", chests).Set("storeHeartsPage", lives).Set("inputBlocker", SceneBuilder.Child("InputBlocker", store, false));

            // Coins page: two regular offers whose first entry the coinStoreItem[0] tunable can
            // replace.
            coins.CellGrid = SceneBuilder.Add<GridLayoutGroup>("Grid", coins);
            coins.StoreCellPrefab = Cell<StoreCell>("CoinCell", confirmation).gameObject;
            coins.StoreItems = new[] { Item("coins_1000"), Item("coins_3000") };
            // The sale window is read from the tunables named saleStart and saleEnd, which the
            // Tunables helper writes.
            coins.Set("storeErrorText", Text("Error", coins)).Set("timerText", Text("Timer", coins)).Set("timerTag", SceneBuilder.Child("TimerTag", coins))
                .Set("saleActivationCriteria", new SSTTimerActivationCriterion().Set("startTimeTunable", "saleStart").Set("endTimeTunable", "saleEnd"));

            // Only infinite lives is listed. The tests show a heart-upgrade cell placed before it,
            // chosen by how many upgrades are owned, which disappears once three are owned.
            lives.Set("CellGrid", SceneBuilder.Add<GridLayoutGroup>("Grid", lives)).Set("storeErrorText", Text("Error", lives))
                .Set("StoreCellPrefab", Cell<StoreCell>("HeartCell", confirmation).gameObject)
                .Set("InfiniteStoreCellPrefab", Cell<StoreCell>("InfiniteCell", confirmation).gameObject)
                .Set("StoreItems", new[] { Item("infinite_lives_2h") });

            // Chest cell: one treasure chest per cell is expected under the icon, and a reward
            // moment on purchase.
            StoreChestCell chestCell = Cell<StoreChestCell>("ChestCell", confirmation);
            chestCell.emojiInfoText = Text("EmojiInfo", chestCell);
            chestCell.darkOverlay = SceneBuilder.Child("Overlay", chestCell, false);
            TreasureChest chest = SceneBuilder.Add<TreasureChest>("TreasureChest", prefabs);
            chest.Set("chestImage", SceneBuilder.Add<Image>("Art", chest)).Set("animator", chest.gameObject.AddComponent<Animator>());
            chestCell.treasureChestPrefab = chest.gameObject;
            CharmPrizeReward reward = SceneBuilder.Add<CharmPrizeReward>("RewardMoment", prefabs);
            GameObject revealed = SceneBuilder.Child("Reward", reward);
            reward.Set("chestAnchor", SceneBuilder.Child("ChestAnchor", reward).transform).Set("reward", revealed).Set("rewardName", Text("Name", revealed.transform));
            chestCell.rewardMomentPrefab = reward.gameObject;
            chests.CellGrid = SceneBuilder.Add<GridLayoutGroup>("Grid", chests);
            chests.StoreCellPrefab = chestCell.gameObject;
            // Three empty entries, one per slot. Their offers come from StoreChestManager for
            // slots 0 to 2, not from these entries.
            chests.StoreItems = new[] { new StoreItem(), new StoreItem(), new StoreItem() };
            chests.Timer = SceneBuilder.Add<DailyTimer>("Timer", chests).Set("timerText", Text("Countdown", chests)).gameObject;
            chests.storeChestLocked = SceneBuilder.Child("Locked", chests, false);
            // Default 0 leaves chests open. The locked-page test passes 1.
            chests.Set("ChestUnlockLevel", chestUnlockLevel);
            return store.gameObject;
        }

        /// <summary>
        /// Opens a copy of the prefab from the "Map" context and runs two frames before the dialog
        /// is read. showCoinTab false is used by tests that start on another tab.
        /// </summary>
        private StoreDialog OpenStore(GameObject prefab, bool showCoinTab = true)
        {
            GameObject dialog = StoreDialog.Create(prefab, null, "Map", showCoinTab);
            Frame();
            Frame();
            return dialog.GetComponent<StoreDialog>();
        }

        /// <summary>
        /// Each frame also fails the test if an exception was logged during it.
        /// </summary>
        private static void Frame()
        {
            EngineLoop.Frame();
            Assert.DoesNotContain(Debug.Logs, log => log.Key == LogType.Exception);
        }

        /// <summary>
        /// Reads a store field by name. The cast throws if the field holds another type.
        /// </summary>
        private static T Part<T>(StoreDialog store, string field)
        {
            return (T)store.Get(field);
        }

        /// <summary>
        /// Includes inactive cells, so a hidden cell still counts and an empty result means none
        /// were built.
        /// </summary>
        private static StoreCell[] Cells(Component page)
        {
            return ((GridLayoutGroup)page.Get("CellGrid")).GetComponentsInChildren<StoreCell>(true);
        }

        /// <summary>
        /// Fails the test if the tab cannot be clicked, then invokes its onClick and runs a frame,
        /// the same path a tap would take.
        /// </summary>
        private static void ClickTab(StoreDialog store, int index)
        {
            Button tab = ((Button[])Part<TabContainer>(store, "tabContainer").Get("tabButtons"))[index];
            Assert.True(tab.IsClickable);
            tab.onClick.Invoke();
            Frame();
        }

        /// <summary>A click on a button that the scene wires to the given method.</summary>
        private static void Click(Component button, Action wired)
        {
            // Checks that the button is clickable, calls the handler directly instead of onClick,
            // then runs a frame so the effects of the click take hold.
            Assert.True(button.GetComponent<Button>().IsClickable);
            wired();
            Frame();
        }

        /// <summary>
        /// Single also asserts that exactly one confirmation dialog exists. None or two both throw.
        /// </summary>
        private StoreConfirmationDialog Confirmation()
        {
            return dialogs.GetComponentsInChildren<StoreConfirmationDialog>().Single();
        }

        /// <summary>
        /// Names of the active objects, in the order given. Comparing this with an array states
        /// both which objects are shown and which are hidden.
        /// </summary>
        private static string[] Shown(params GameObject[] objects)
        {
            return objects.Where(o => o.activeSelf).Select(o => o.name).ToArray();
        }

        /// <summary>
        /// Tunables for a running sale: coin slot 0 becomes coins_1000_sale with the Sale upsell,
        /// the sale started an hour ago, and it ends at saleEnd. Times use the sortable "s" format
        /// with no zone.
        /// </summary>
        private static string Tunables(bool saleTag, DateTime saleEnd)
        {
            return "{ \"StringProperties\": [ { \"name\": \"coinStoreItem[0]\", \"value\": \"coins_1000_sale,Sale\" },"
                + " { \"name\": \"saleStart\", \"value\": \"" + DateTime.UtcNow.AddHours(-1).ToString("s") + "\" },"
                + " { \"name\": \"saleEnd\", \"value\": \"" + saleEnd.ToString("s") + "\" } ],"
                + " \"BoolProperties\": [ { \"name\": \"saleTag\", \"value\": " + (saleTag ? "true" : "false") + " } ] }";
        }

        #endregion

        #region Jobs

        [Fact]
        public void OpeningShowsTheBalanceTheOffersOfEachPageAndTodaysChests()
        {
            // 1234 coins is formatted with a thousands separator as "1,234".
            StartApp(1234);
            GameObject prefab = StorePrefab();
            StoreDialog store = OpenStore(prefab);

            Assert.Equal("1,234", Part<TextMeshProUGUI>(store, "CoinBalance").text);
            // Opening raises only Open followed by the screen veil.
            Assert.Equal(new[] { "Open", "ScreenVeilEnabled" }, events);
            StoreCell[] coins = Cells(Part<StorePage>(store, "storePage"));
            Assert.Equal(new[] { "1,000", "3,000" }, coins.Select(c => c.ItemTitle.text));
            Assert.Equal(new[] { "$0.99", "$2.99" }, coins.Select(c => c.ItemPrice.text));
            // Neither coin cell shows the coin icon or a slashed price. They are real-money offers
            // with no sale.
            Assert.All(coins, c => Assert.False(c.Coin.activeSelf || c.ItemSlashedPrice.gameObject.activeSelf));

            StoreCell[] lives = Cells(Part<StoreHeartsPage>(store, "storeHeartsPage"));
            Assert.Equal(new[] { "6 hearts", "Infinite lives for 2 hours" }, lives.Select(c => c.ItemTitle.text));
            Assert.Equal(new[] { "500", "300" }, lives.Select(c => c.ItemPrice.text));
            Assert.Equal("Best value", lives[0].UpsellText.text);

            // The chests page needs its tab selected before its cells are read.
            ClickTab(store, ChestsTab);
            StoreCell[] chests = Cells(Part<StoreChestsPage>(store, "storeChestsPage"));
            string[] keys = chests.Select(c => ((IOffer)c.Get("offer")).Key()).ToArray();
            for (int slot = 0; slot < 3; slot++)
            {
                // Each slot's key names a red or blue chest for that slot, so slot 1 must match
                // chest_red_1_base or chest_blue_1_base.
                Assert.Matches("^chest_(red|blue)_" + slot + "_base$", keys[slot]);
                TreasureChest chest = chests[slot].ItemIcon.GetComponentsInChildren<TreasureChest>().Single();
                Assert.StartsWith("Chest", ((Image)chest.Get("chestImage")).sprite.name);
            }
            Assert.Equal("Common chest: one of 2 charms", ((StoreChestCell)chests[0]).emojiInfoText.text);
            Assert.Equal(new[] { "Common chest", "Rare chest", "Epic chest" }, chests.Select(c => c.ItemTitle.text));

            // The shown offers equal the manager's stored offer strings for slots 0 to 2.
            Assert.Equal(keys, Enumerable.Range(0, 3).Select(StoreChestManager.instance.GetOfferString));
            // Storing the other color for slot 0 lets the reopened store prove that it reads the
            // stored offers instead of drawing new ones.
            string otherColor = keys[0].Contains("red") ? "chest_blue_0_base" : "chest_red_0_base";
            StoreChestManager.instance.SetOfferString(0, otherColor);
            UnityEngine.Object.Destroy(store.gameObject);
            store = OpenStore(prefab, showCoinTab: false);
            // The store was reopened without the coin tab, yet the chests page still has its
            // cells.
            Assert.Equal(new[] { otherColor, keys[1], keys[2] }, Cells(Part<StoreChestsPage>(store, "storeChestsPage")).Select(c => ((IOffer)c.Get("offer")).Key()));
        }

        [Fact]
        public void ASaleReplacesACoinOfferShowsItsOldQuantityCrossedOutAndCountsDownInHours()
        {
            // The sale ends 26 hours from now, so the countdown must show hours past 24.
            StartApp(0, Tunables(true, DateTime.UtcNow.AddHours(26)));
            StoreDialog store = OpenStore(StorePrefab());

            StorePage page = Part<StorePage>(store, "storePage");
            StoreCell[] cells = Cells(page);
            // The sale offer replaces slot 0, shows 1,500, and keeps the regular 1,000 as its
            // crossed-out quantity. Slot 1 stays at 3,000 with no slashed price.
            Assert.Equal(new[] { "1,500", "3,000" }, cells.Select(c => c.ItemTitle.text));
            Assert.True(cells[0].ItemSlashedPrice.gameObject.activeSelf);
            Assert.Equal("1,000", cells[0].ItemSlashedPrice.text);
            Assert.False(cells[1].ItemSlashedPrice.gameObject.activeSelf);
            // Among the upsell backgrounds and the normal one, only the Sale background is active.
            Assert.Equal(new[] { "Sale" }, Shown(cells[0].UpsellConfigurations.Select(u => u.upsellBackground).Append(cells[0].NormalBackground).ToArray()));
            Assert.True(((GameObject)page.Get("timerTag")).activeSelf);

            // After 1.1 seconds, 26 hours minus that time reads 25:59 and some seconds. Hours are
            // not wrapped at 24.
            EngineLoop.Run(1.1f);
            Assert.Matches("^25:59:[0-9]{2}$", ((TextMeshProUGUI)page.Get("timerText")).text);
        }

        [Fact]
        public void BuyingAChestAndAHeartUpgradeWithCoinsSpendsThemAndGrantsTheItems()
        {
            // 700 coins: the chest takes 100, leaving 600, and the heart upgrade takes 500,
            // leaving 100.
            StartApp(700);
            GameObject prefab = StorePrefab();
            StoreDialog store = OpenStore(prefab, showCoinTab: false);

            StoreChestCell chestCell = (StoreChestCell)Cells(Part<StoreChestsPage>(store, "storeChestsPage"))[0];
            TreasureChest shownChest = (TreasureChest)chestCell.Get("treasureChest");
            Click(chestCell.BuyButton, chestCell.HandleBuyButtonClicked);

            // Both the inventory and the balance text show the new 600.
            Assert.Equal(600, Inventory.QuantityInInventory(InventoryItems.Coins));
            Assert.Equal("600", Part<TextMeshProUGUI>(store, "CoinBalance").text);
            CharmPrizeReward reward = dialogs.GetComponentsInChildren<CharmPrizeReward>().Single();
            SurpriseLootDescription loot = (SurpriseLootDescription)chestCell.Get("pendingLoot");
            CharmColor color = ((CharmRewardChest)chestCell.Get("chest")).chestColor;
            // The loot drawn comes from the first loot table of the bought chest's color, and the
            // charm it names becomes unlocked.
            Assert.Contains(loot, color.lootTables[0].SurpriseLootTable);
            Assert.True(Inventory.IsUnlocked((CharmDescription)loot.LootItem));
            // The chest that was shown is moved under the reward moment's anchor, and a new chest
            // fills the cell's icon.
            Assert.Same(reward.Get("chestAnchor"), shownChest.transform.parent);
            Assert.Equal(loot.Item, ((TextMeshProUGUI)reward.Get("rewardName")).text);
            Assert.True(((GameObject)reward.Get("reward")).activeSelf);
            TreasureChest newChest = chestCell.ItemIcon.GetComponentsInChildren<TreasureChest>().Single();
            Assert.NotSame(shownChest, newChest);
            // A chest purchase shows the reward moment instead of a confirmation dialog.
            Assert.Empty(dialogs.GetComponentsInChildren<StoreConfirmationDialog>());

            ClickTab(store, LivesTab);
            StoreCell heartCell = Cells(Part<StoreHeartsPage>(store, "storeHeartsPage"))[0];
            Click(heartCell.BuyButton, heartCell.HandleBuyButtonClicked);

            // 600 minus the 500-coin upgrade leaves 100.
            Assert.Equal(100, Inventory.QuantityInInventory(InventoryItems.Coins));
            Assert.Equal(1, Inventory.QuantityInInventory(UpgradeItems.HeartUpgrade));
            Assert.Contains("Spent heart_6", events);
            StoreConfirmationDialog success = Confirmation();
            Assert.Equal("Thank you!", success.Title.text);
            // On success only Continue is shown. Close and Retry stay hidden.
            Assert.Equal(new[] { "Continue" }, Shown(success.CloseButton, success.ContinueButton, success.RetryButton));
            StoreConfirmationCell line = ((Transform)success.Get("_cellsTransform")).GetComponentsInChildren<StoreConfirmationCell>().Single();
            Assert.Equal("HeartUpgrade", ((Image)line.Get("_itemImage")).sprite.name);
            Assert.Equal("1", ((TextMeshProUGUI)line.Get("_countText")).text);

            // Continue after a successful purchase destroys the store. A destroyed Unity object
            // compares equal to null.
            Click(success.ContinueButton.transform, success.OnContinueButtonClicked);
            Assert.True(store == null);

            store = OpenStore(prefab, showCoinTab: false);
            // With one upgrade owned, the next offer is 7 hearts instead of 6.
            Assert.Equal("7 hearts", Cells(Part<StoreHeartsPage>(store, "storeHeartsPage"))[0].ItemTitle.text);
            Assert.Equal(3, Cells(Part<StoreChestsPage>(store, "storeChestsPage")).Length);
        }

        [Fact]
        public void AnUnpaidCoinPurchaseShowsRetryAndCloseAndRetryPurchasesAgain()
        {
            // Zero coins and no payment prepared, so the $0.99 real-money purchase fails.
            StartApp(0);
            StoreDialog store = OpenStore(StorePrefab());
            StoreCell cell = Cells(Part<StorePage>(store, "storePage"))[0];

            Click(cell.BuyButton, cell.HandleBuyButtonClicked);
            StoreConfirmationDialog failure = Confirmation();
            Assert.Equal("Purchase failed", failure.Title.text);
            Assert.Equal("The store could not complete the purchase. Try again?", failure.DescriptionFail.GetComponent<TextMeshProUGUI>().text);
            // A failed payment shows Close and Retry but not Continue.
            Assert.Equal(new[] { "Close", "Retry" }, Shown(failure.CloseButton, failure.ContinueButton, failure.RetryButton));
            Assert.Contains("Failed Purchase Pile of coins / $0.99", events);

            // The next platform payment succeeds, so Retry completes the same offer: 0 plus 1000
            // coins.
            Billing.PlatformStore.PayNextPurchase();
            Click(failure.RetryButton.transform, failure.OnRetryButtonClicked);

            Assert.Equal(1000, Inventory.QuantityInInventory(InventoryItems.Coins));
            StoreConfirmationDialog success = Confirmation();
            Assert.Equal("Thank you!", success.Title.text);
            // After a real-money success the store stays open, unlike after the coin-paid success
            // above.
            Assert.True(store != null);
        }

        [Fact]
        public void WithTooFewCoinsContinueSwitchesTheStoreToTheCoinsTab()
        {
            // 10 coins is below the 500 the heart upgrade costs.
            StartApp(10);
            StoreDialog store = OpenStore(StorePrefab());
            ClickTab(store, LivesTab);
            StoreCell heartCell = Cells(Part<StoreHeartsPage>(store, "storeHeartsPage"))[0];

            Click(heartCell.BuyButton, heartCell.HandleBuyButtonClicked);
            StoreConfirmationDialog failure = Confirmation();
            Assert.Equal("You need more coins for this.", failure.DescriptionFail.GetComponent<TextMeshProUGUI>().text);
            // Continue on the too-few-coins failure selects the coins tab, hides the hearts page
            // and closes the confirmation without spending anything.
            Click(failure.ContinueButton.transform, failure.OnContinueButtonClicked);

            Assert.Same(Part<StorePage>(store, "storePage").gameObject, Part<TabContainer>(store, "tabContainer").GetSelectedTab());
            Assert.True(Part<StorePage>(store, "storePage").gameObject.activeSelf);
            Assert.False(Part<StoreHeartsPage>(store, "storeHeartsPage").gameObject.activeSelf);
            Assert.Equal(10, Inventory.QuantityInInventory(InventoryItems.Coins));
            Assert.Empty(dialogs.GetComponentsInChildren<StoreConfirmationDialog>());
        }

        [Fact]
        public void WithoutANetworkThePagesShowTheNoNetworkTextInsteadOfCells()
        {
            StartApp(0);
            // The network status is set to none before the store opens, so the pages are built
            // without a connection.
            NimbleBridge_Network.GetComponent().SetNetworkStatus(NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_NONE);
            StoreDialog store = OpenStore(StorePrefab());

            // Only the coins and hearts pages are checked: each shows the error text and builds no
            // cells.
            foreach (Component page in new Component[] { Part<StorePage>(store, "storePage"), Part<StoreHeartsPage>(store, "storeHeartsPage") })
            {
                TextMeshProUGUI error = (TextMeshProUGUI)page.Get("storeErrorText");
                Assert.True(error.gameObject.activeSelf);
                Assert.Equal("No connection. Connect to the internet to shop.", error.text);
                Assert.Empty(Cells(page));
            }
        }

        [Fact]
        public void SelectingTabsIsReportedAndClosingSendsTheCloseEventAndLiftsTheVeil()
        {
            StartApp(0);
            StoreDialog store = OpenStore(StorePrefab());
            // Clearing drops the Open and veil events, so only the events from the clicks below
            // are compared.
            events.Clear();

            ClickTab(store, ChestsTab);
            ClickTab(store, LivesTab);
            ClickTab(store, CoinsTab);
            // With unlock level 0, visiting the chests page leaves its daily timer active.
            Assert.True(Part<StoreChestsPage>(store, "storeChestsPage").Timer.activeSelf);
            Click(Part<Button>(store, "CloseButton"), store.HandleSkipOnClickCallback);

            // Each tab click is reported by name. Closing reports Close and then lifts the veil,
            // and the store object is destroyed.
            Assert.Equal(new[] { "Select Store Tab Chests", "Select Store Tab Lives", "Select Store Tab Coins", "Close", "ScreenVeilDisabled" }, events);
            Assert.True(store == null);
        }

        #endregion

        #region Rules

        [Fact]
        public void BelowTheUnlockLevelTheChestsPageShowsOnlyTheLock()
        {
            StartApp(0);
            StoreDialog store = OpenStore(StorePrefab(chestUnlockLevel: 1), showCoinTab: false);

            StoreChestsPage page = Part<StoreChestsPage>(store, "storeChestsPage");
            // Below the unlock level only the lock is active. The timer and grid stay hidden, no
            // cells are built, and no daily refresh is recorded.
            Assert.Equal(new[] { "Locked" }, Shown(page.storeChestLocked, page.Timer, page.CellGrid.gameObject));
            Assert.Empty(Cells(page));
            Assert.False(StoreChestManager.instance.HasStoreRefreshedToday());
        }

        [Fact]
        public void TheHeartsPageOffersTheUpgradeTheTunableNamesUntilTheMaximum()
        {
            // Overrides upgrade slot 1 with heart_8. With nothing owned, the first test sees 6
            // hearts, and with one owned, the purchase test sees 7, so the offer follows the
            // number of upgrades owned.
            StartApp(0, "{ \"StringProperties\": [ { \"name\": \"heartUpgradeItem[1]\", \"value\": \"heart_8\" } ] }");
            GameObject prefab = StorePrefab();
            // Added after the prefab is built but before opening. The page reads the owned count
            // when it opens.
            Inventory.AddInventory(UpgradeItems.HeartUpgrade, 1);
            StoreDialog store = OpenStore(prefab);
            Assert.Equal("8 hearts", Cells(Part<StoreHeartsPage>(store, "storeHeartsPage"))[0].ItemTitle.text);

            UnityEngine.Object.Destroy(store.gameObject);
            // Three upgrades are owned now, and only the infinite-lives cell remains.
            Inventory.AddInventory(UpgradeItems.HeartUpgrade, 2);
            store = OpenStore(prefab);
            Assert.Equal(new[] { "Infinite lives for 2 hours" }, Cells(Part<StoreHeartsPage>(store, "storeHeartsPage")).Select(c => c.ItemTitle.text));
        }

        [Fact]
        public void AnEndedSaleKeepsTheRegularOffersAndHidesTheTimer()
        {
            // The sale ended a minute ago, although it is tagged on.
            StartApp(0, Tunables(true, DateTime.UtcNow.AddMinutes(-1)));
            StoreDialog store = OpenStore(StorePrefab());

            StorePage page = Part<StorePage>(store, "storePage");
            // An ended sale leaves the regular coin offers in place and hides the timer tag.
            Assert.Equal(new[] { "1,000", "3,000" }, Cells(page).Select(c => c.ItemTitle.text));
            Assert.False(((GameObject)page.Get("timerTag")).activeSelf);
        }

        [Fact]
        public void ClosingAFailureLeavesTheStoreOpenAndRemovesTheProgressDialog()
        {
            StartApp(0);
            StoreDialog store = OpenStore(StorePrefab());
            // Slot 1 is the $2.99 offer. With no payment prepared it fails.
            StoreCell cell = Cells(Part<StorePage>(store, "storePage"))[1];

            Click(cell.BuyButton, cell.HandleBuyButtonClicked);
            GameObject inProgress = (GameObject)cell.Get("InProgressDialog");
            // The cell keeps its in-progress dialog up while the failure is shown.
            Assert.True(inProgress.activeInHierarchy);
            StoreConfirmationDialog failure = Confirmation();
            // Close destroys both the progress and failure dialogs but leaves the store open.
            Click(failure.CloseButton.transform, failure.OnCloseButtonClicked);

            Assert.True(inProgress == null);
            Assert.True(failure == null);
            Assert.True(store != null);
        }

        [Fact]
        public void TheSuccessEffectHoldsTheShownBalanceUntilTheCoinsAreCollected()
        {
            StartApp(600);
            // Created inactive so that its currency and text fields are set before it becomes
            // active.
            CurrencyWidget widget = SceneBuilder.Add<CurrencyWidget>("Hud", active: false);
            widget.Set("currency", InventoryItems.Coins).Set("amountText", Text("Amount", widget));
            widget.gameObject.SetActive(true);
            Animator effect = new GameObject("Effect").AddComponent<Animator>();
            StoreDialog store = OpenStore(StorePrefab(purchaseEffect: effect), showCoinTab: false);
            ClickTab(store, LivesTab);
            StoreCell heartCell = Cells(Part<StoreHeartsPage>(store, "storeHeartsPage"))[0];

            // The heart upgrade spends 500 of the 600 coins, but the HUD still shows 600.
            Click(heartCell.BuyButton, heartCell.HandleBuyButtonClicked);
            TextMeshProUGUI amount = (TextMeshProUGUI)widget.Get("amountText");
            Assert.Equal("600", amount.text);
            StoreConfirmationDialog success = Confirmation();
            // The first Continue starts the effect. One second in, still under the 1.5 second
            // hold, a second Continue leaves the effect active and the old balance shown.
            Click(success.ContinueButton.transform, success.OnContinueButtonClicked);
            EngineLoop.Run(1f);
            Click(success.ContinueButton.transform, success.OnContinueButtonClicked);
            Assert.True(success.PurchaseEffectAnimator.gameObject.activeSelf);
            Assert.Equal("600", amount.text);

            // After another second, past the hold, the HUD shows 100, and the dialog and store are
            // destroyed.
            EngineLoop.Run(1f);
            Assert.Equal("100", amount.text);
            Assert.True(success == null);
            Assert.True(store == null);
        }

        #endregion
    }
}
