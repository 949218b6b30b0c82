using System;
using System.Collections.Generic;
using System.Linq;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Persistence;
using UnityEngine;
using Xunit;
using Game.Tests;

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

    private static OfferDescription Offer(string key)
    {
        return OfferDescription.FromOfferKey(key);
    }

    private static List<string> Outcome(IOffer offer)
    {
        var calls = new List<string>();
        Profile.PurchaseOffer(offer,
            o => calls.Add("success, moves " + Inventory.QuantityInInventory(InventoryItems.ExtraMoves)),
            (o, code) => calls.Add("error " + code),
            o => calls.Add("deferred"));
        return calls;
    }

    [Fact]
    public void ContentMapsAreFilledFromResourcesAndFoundByKey()
    {
        Assert.Equal("extra_moves", InventoryItems.ExtraMoves.Key());
        Assert.Equal(3, UpgradeItems.HeartUpgrade.MaximumAllowed());
        Assert.Same(InventoryItems.ExtraMoves, GenericContentMap<InventoryItems, InventoryItemList, InventoryItem>.FromKey("extra_moves"));
        Assert.Null(InventoryItems.FromKey("no_such_item"));
    }

    [Fact]
    public void InventoryAnnouncesEachChangeAndSurvivesSaveAndLoad()
    {
        var changes = new List<string>();
        Inventory.OnInventoryChanged += (item, quantity) => changes.Add(item.Key() + "=" + quantity);

        Assert.Equal(3, Inventory.AddInventory(InventoryItems.ExtraMoves, 3));
        Inventory.SpendInventory(InventoryItems.ExtraMoves, 2, null);
        Inventory.Unlock(UpgradeItems.HeartUpgrade);

        Assert.Equal(new[] { "extra_moves=3", "extra_moves=1", "heart_upgrade=0" }, changes);
        GamePersistableManager.persistables.Clear();
        Assert.Equal(1, Inventory.QuantityInInventory(InventoryItems.ExtraMoves));
        Assert.True(Inventory.IsUnlocked(InventoryItems.ExtraMoves));
        Assert.True(Inventory.IsUnlocked(UpgradeItems.HeartUpgrade));
    }

    [Fact]
    public void ItemCountsAndStoreItemsParse()
    {
        ItemCount[] counts = ItemCount.ArrayFromString("coins:1, extra_moves:2");
        Assert.Equal(new[] { "coins:1", "extra_moves:2" }, counts.Select(c => c.item.Key() + ":" + c.count));
        Assert.Throws<FormatException>(() => ItemCount.FromString("coins:many"));

        StoreItem sale = StoreItem.FromString("extra_moves_5,Sale");
        Assert.Same(Offer("extra_moves_5"), sale.offer);
        Assert.Equal(StoreItem.UpsellType.Sale, sale.upsellType);

        StoreItem unknown = StoreItem.FromString("extra_moves_5,Cheap");
        Assert.Equal(StoreItem.UpsellType.None, unknown.upsellType);
        Assert.Contains(Debug.Logs, log => log.Key == LogType.Error && log.Value.Contains("Cheap"));

        Assert.Same(Offer("extra_moves_5"), StoreItem.FromString("extra_moves_5*").offer);
        Assert.Null(StoreItem.FromString("extra_moves_5*,Sale").offer);
    }

    [Fact]
    public void PurchasesPayWithCoinsOrGoToTheStore()
    {
        Inventory.AddInventory(InventoryItems.Coins, 60);
        Assert.Equal(new[] { "success, moves 5" }, Outcome(Offer("extra_moves_5")));
        Assert.Equal(10, Inventory.QuantityInInventory(InventoryItems.Coins));

        Assert.Equal(new[] { "error 0" }, Outcome(Offer("extra_moves_5")));
        Assert.Equal(10, Inventory.QuantityInInventory(InventoryItems.Coins));
        Assert.Equal(5, Inventory.QuantityInInventory(InventoryItems.ExtraMoves));

        Assert.Equal(new[] { "error " + Billing.PlatformStore.NotPaid }, Outcome(Offer("coins_1000")));
        Assert.Equal(10, Inventory.QuantityInInventory(InventoryItems.Coins));
    }

    [Fact]
    public void ARealMoneyOfferThatIsPaidGrantsItsItems()
    {
        Billing.PlatformStore.PayNextPurchase();
        Assert.Equal(new[] { "success, moves 0" }, Outcome(Offer("coins_1000")));
        Assert.Equal(1000, Inventory.QuantityInInventory(InventoryItems.Coins));
    }

    [Fact]
    public void AChestKeyGivesTheSlotsOfferUnderTheWholeKey()
    {
        OfferDescription chest = Offer("chest_red_0_base");
        Assert.Equal("chest_red_0_base", chest.Key());
        Assert.Equal(Offer("chest_0")._Cost, chest._Cost);
        Assert.Empty(chest.Items());
    }

    [Fact]
    public void AddingNothingOrAnUnknownItemFailsWithZero()
    {
        int changes = 0;
        Inventory.OnInventoryChanged += (item, quantity) => changes++;
        Assert.Equal(0, Inventory.AddInventory(InventoryItems.FromKey("no_such_item"), 5));
        Assert.Equal(0, Inventory.AddInventory(InventoryItems.ExtraMoves, 0));
        Assert.Equal(0, changes);
        Assert.False(Inventory.IsUnlocked(InventoryItems.ExtraMoves));
    }

    [Fact]
    public void SpendingMoreThanHeldSpendsNothing()
    {
        Inventory.AddInventory(InventoryItems.ExtraMoves, 2);
        Assert.False(Inventory.CanSpendInventory(InventoryItems.ExtraMoves, 3));
        Inventory.SpendInventory(InventoryItems.ExtraMoves, 3, null);
        Assert.Equal(2, Inventory.QuantityInInventory(InventoryItems.ExtraMoves));
    }

    [Fact]
    public void TemporalTimeAddsOnToWhatIsLeft()
    {
        var temporals = (Bejeweled.Meta.PlayerTemporals)Profile.GetTemporals();
        Assert.True(temporals.TimeRemaining(TemporalItems.InfiniteLives) <= TimeSpan.Zero);
        Assert.False(App.LocalPlayer.Metagame.IsInfiniteLivesActiveThisGame());

        temporals.Extend(TemporalItems.InfiniteLives, TimeSpan.FromHours(1));
        temporals.Extend(TemporalItems.InfiniteLives, TimeSpan.FromHours(1));

        TimeSpan left = temporals.TimeRemaining(TemporalItems.InfiniteLives);
        Assert.InRange(left, TimeSpan.FromMinutes(119), TimeSpan.FromHours(2));
        Assert.True(App.LocalPlayer.Metagame.IsInfiniteLivesActiveThisGame());
    }

    [Fact]
    public void RecentlyUsedCharmsPutTheNewestFirstAndKeepTwelve()
    {
        Profile.AddRecentlyUsedCharms(Enumerable.Range(1, 12).Select(i => "c" + i).ToList());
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

        Profile.GetLevelProgress().Stars.Add(2);

        Assert.True(Profile.GetLevelProgress().HasWonLevel(0));
        Assert.Equal(1, metagame.GetHighestLevelCompleted(metagame.MainCampaign));
        Assert.Equal(0, metagame.IndexFromDescription(metagame.MainCampaign.AllLevelDescriptions[0]));
    }
}
