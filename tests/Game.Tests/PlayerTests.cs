/*
 * Tests the local player: lookups in the content maps, inventory changes and their persistence,
 * parsing of item counts and store items, coin purchases of timed items, the recent-charms list
 * and level progress. Each test's constructor resets the engine loop and starts the app, so every
 * test begins with a new App.LocalPlayer. The Profile and Inventory helpers read through App on
 * every access rather than caching, so they always follow the player the app currently holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Persistence;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The local player: content maps, inventory, store item parsing and purchases.</summary>
    public class PlayerTests
    {
        public PlayerTests()
        {
            EngineLoop.Reset();
            SceneBuilder.StartApp();
        }

        private static IPlayerProfile Profile
        {
            get { return App.LocalPlayer.Profile; }
        }

        private static IPlayerInventory Inventory
        {
            get { return Profile.GetInventory(); }
        }

        [Fact]
        public void ContentMapsAreFilledFromResourcesAndFoundByKey()
        {
            Assert.Equal("extra_moves", InventoryItems.ExtraMoves.Key());
            Assert.Equal(3, UpgradeItems.HeartUpgrade.MaximumAllowed());
            // The generic map and the typed FromKey resolve to the same instance. An unknown key
            // gives null rather than throwing.
            Assert.Same(InventoryItems.ExtraMoves, GenericContentMap<InventoryItems, InventoryItemList, InventoryItem>.FromKey("extra_moves"));
            Assert.Null(InventoryItems.FromKey("no_such_item"));
        }

        [Fact]
        public void InventoryAnnouncesEachChangeAndSurvivesSaveAndLoad()
        {
            var changes = new List<string>();
            // The handler logs the item key and the quantity, and quantity is the new total rather
            // than the change: adding 3 reports 3, spending 2 reports 1, and unlocking reports 0.
            Inventory.OnInventoryChanged += (item, quantity) => changes.Add(item.Key() + "=" + quantity);

            Assert.Equal(3, Inventory.AddInventory(InventoryItems.ExtraMoves, 3));
            Inventory.SpendInventory(InventoryItems.ExtraMoves, 2, null);
            Inventory.Unlock(UpgradeItems.HeartUpgrade);

            Assert.Equal(new[] { "extra_moves=3", "extra_moves=1", "heart_upgrade=0" }, changes);
            // Clearing the cache sends the reads below through loading, so they check saved
            // values. One extra move is left, the moves count as unlocked because they were added,
            // and the upgrade is unlocked.
            GamePersistableManager.persistables.Clear();
            Assert.Equal(1, Inventory.QuantityInInventory(InventoryItems.ExtraMoves));
            Assert.True(Inventory.IsUnlocked(InventoryItems.ExtraMoves));
            Assert.True(Inventory.IsUnlocked(UpgradeItems.HeartUpgrade));
        }

        [Fact]
        public void ItemCountsAndStoreItemsParse()
        {
            // Comma-separated key:count pairs; the space after the comma is accepted.
            ItemCount[] counts = ItemCount.ArrayFromString("coins:1, extra_moves:2");
            Assert.Equal(new[] { "coins:1", "extra_moves:2" }, counts.Select(c => c.item.Key() + ":" + c.count));
            // A count that is not a number throws FormatException instead of defaulting.
            Assert.Throws<FormatException>(() => ItemCount.FromString("coins:many"));

            // The format is offer key, a comma, then an upsell name that maps to the UpsellType
            // enum.
            StoreItem sale = StoreItem.FromString("extra_moves_5,Sale");
            Assert.Same(OfferDescription.FromOfferKey("extra_moves_5"), sale.offer);
            Assert.Equal(StoreItem.UpsellType.Sale, sale.upsellType);

            // An unknown upsell name falls back to None and logs an error that names it.
            StoreItem unknown = StoreItem.FromString("extra_moves_5,Cheap");
            Assert.Equal(StoreItem.UpsellType.None, unknown.upsellType);
            Assert.Contains(Debug.Logs, log => log.Key == LogType.Error && log.Value.Contains("Cheap"));

            // A trailing asterisk still resolves the offer on its own, yet with an upsell suffix
            // the offer comes back null.
            Assert.Same(OfferDescription.FromOfferKey("extra_moves_5"), StoreItem.FromString("extra_moves_5*").offer);
            Assert.Null(StoreItem.FromString("extra_moves_5*,Sale").offer);
        }

        [Fact]
        public void InventoryAddsNothingForNoneOrAnUnknownItemAndSpendsNothingBeyondWhatIsHeld()
        {
            int changes = 0;
            Inventory.OnInventoryChanged += (item, quantity) => changes++;
            // A null item from an unknown key and a zero quantity both return 0, fire no change
            // event and do not unlock the item.
            Assert.Equal(0, Inventory.AddInventory(InventoryItems.FromKey("no_such_item"), 5));
            Assert.Equal(0, Inventory.AddInventory(InventoryItems.ExtraMoves, 0));
            Assert.Equal(0, changes);
            Assert.False(Inventory.IsUnlocked(InventoryItems.ExtraMoves));

            Inventory.AddInventory(InventoryItems.ExtraMoves, 2);
            Assert.False(Inventory.CanSpendInventory(InventoryItems.ExtraMoves, 3));
            // Spending more than is held is refused without an exception, leaving the 2 in place,
            // consistent with CanSpendInventory returning false.
            Inventory.SpendInventory(InventoryItems.ExtraMoves, 3, null);
            Assert.Equal(2, Inventory.QuantityInInventory(InventoryItems.ExtraMoves));
        }

        [Fact]
        public void BoughtTemporalTimeAddsOnToWhatIsLeft()
        {
            Assert.False(App.LocalPlayer.Metagame.IsInfiniteLivesActiveThisGame());
            Inventory.AddInventory(InventoryItems.Coins, 600);
            OfferDescription twoHours = OfferDescription.FromOfferKey("infinite_lives_2h");

            // The two purchases together use all 600 coins. The second extends the time left
            // instead of restarting it, so about 4 hours remain. The lower bound of 239 minutes
            // allows for time passing during the test.
            Profile.PurchaseOffer(twoHours, null, null, null);
            Profile.PurchaseOffer(twoHours, null, null, null);

            TimeSpan left = Profile.GetTemporals().TimeRemaining(TemporalItems.InfiniteLives);
            Assert.InRange(left, TimeSpan.FromMinutes(239), TimeSpan.FromHours(4));
            Assert.True(App.LocalPlayer.Metagame.IsInfiniteLivesActiveThisGame());
            Assert.Equal(0, Inventory.QuantityInInventory(InventoryItems.Coins));
        }

        [Fact]
        public void RecentlyUsedCharmsPutTheNewestFirstAndKeepTwelve()
        {
            // Twelve names fill the list to its cap of 12, stored in the order given.
            Profile.AddRecentlyUsedCharms(Enumerable.Range(1, 12).Select(i => "c" + i).ToList());
            // c5 and new go to the front in the order given. c5 moves rather than appearing twice,
            // and the oldest entry, c12, drops off so the count stays 12.
            Profile.AddRecentlyUsedCharms(new List<string> { "c5", "new" });

            List<string> recent = Profile.GetRecentlyUsedCharms();
            Assert.Equal(12, recent.Count);
            Assert.Equal(new[] { "c5", "new", "c1", "c2" }, recent.Take(4));
            Assert.DoesNotContain("c12", recent);
        }

        [Fact]
        public void TheHighestLevelCompletedCountsWonLevelsOfTheMainCampaign()
        {
            IMetagame metagame = App.LocalPlayer.Metagame;
            Assert.Equal(0, metagame.GetHighestLevelCompleted(metagame.MainCampaign));

            // Each entry in Stars counts as one won level, so a single entry raises the highest
            // completed level from 0 to 1.
            Profile.GetLevelProgress().Stars.Add(2);

            Assert.Equal(1, metagame.GetHighestLevelCompleted(metagame.MainCampaign));
        }
    }
}
