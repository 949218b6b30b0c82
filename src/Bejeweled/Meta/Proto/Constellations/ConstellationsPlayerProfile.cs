/*
 * Implements the player profile with one inventory, temporals, stats and counters object each,
 * plus level progress and recent charms from saved data. Purchases split by currency. Gold offers
 * are checked against the Coins item, paid from it and then granted. Other offers go to the
 * platform store, and Grant runs from its success callback. Grant turns each item in an offer into
 * either a temporal extension or an inventory addition, then reports success.
 */
using System.Collections.Generic;
using Bejeweled.Content;
using Bejeweled.MTX;
using Bejeweled.Persistence;

namespace Bejeweled.Meta.Proto.Constellations
{
    /// <summary>
    /// The local player's profile. Gold offers are paid from the player's coins here; real-money
    /// offers go to the platform store.
    /// </summary>
    public class ConstellationsPlayerProfile : IPlayerProfile
    {
        /// <summary>
        /// The error code for a gold offer the player cannot afford.
        /// </summary>
        public const int InsufficientCoins = 0;
        private const int RecentlyUsedCharmsMax = 12;

        private readonly PlayerInventory _inventory = new PlayerInventory();
        private readonly PlayerTemporals _temporals = new PlayerTemporals();
        private readonly PlayerStats _stats = new PlayerStats();
        private readonly PlayerCounters _counters = new PlayerCounters();
        public readonly ConstellationsController constellationsController = new ConstellationsController();

        public IPlayerInventory GetInventory()
        {
            return _inventory;
        }

        public IPlayerStats GetStats()
        {
            return _stats;
        }

        public IPlayerTemporals GetTemporals()
        {
            return _temporals;
        }

        public IPlayerCounters GetCounters()
        {
            return _counters;
        }

        public LevelProgress GetLevelProgress()
        {
            return GamePersistableManager.GetPersistable<LevelProgress>(null);
        }

        public List<string> GetRecentlyUsedCharms()
        {
            return PlayerProfileData.Current.RecentlyUsedCharms;
        }

        /// <summary>
        /// Puts the charms in front, in their order, drops their older places and keeps the 12
        /// most recent.
        /// </summary>
        public void AddRecentlyUsedCharms(List<string> charms)
        {
            PlayerProfileData data = PlayerProfileData.Current;
            List<string> recent = new List<string>(charms);
            // For example, saved [A,B,C] plus new [C,D] gives [C,D,A,B]. Duplicates within the new
            // list itself are kept.
            recent.AddRange(data.RecentlyUsedCharms.FindAll(charm => !charms.Contains(charm)));
            if (recent.Count > RecentlyUsedCharmsMax)
            {
                // Cuts from the tail, so the oldest entries drop first; 15 entries keep the first
                // 12.
                recent.RemoveRange(RecentlyUsedCharmsMax, recent.Count - RecentlyUsedCharmsMax);
            }
            // A new list replaces the saved one, so a list fetched earlier from
            // GetRecentlyUsedCharms no longer matches it.
            data.RecentlyUsedCharms = recent;
            data.OnDataChanged();
        }

        public bool CanPurchaseOffer(IOffer offer)
        {
            // A gold offer must be an OfferDescription, because its cost is read through a cast.
            if (offer.Currency() == Currencies.Gold)
            {
                return _inventory.CanSpendInventory(InventoryItems.Coins, ((OfferDescription)offer)._Cost);
            }
            // A non-gold offer can be bought whenever the store service is ready, whatever its
            // price.
            return MTXDecider.GetInstance().IsServiceReady();
        }

        public void PurchaseOffer(IOffer offer, OnOfferDelegate onSuccess, OnMTXErrorDelegate onError, OnOfferDelegate onDeferred)
        {
            if (offer.Currency() != Currencies.Gold)
            {
                // Success grants the items; failure passes the store's code to onError.
                Billing.PlatformStore.Purchase(offer.Key(),
                    () => Grant(offer, onSuccess),
                    code =>
                    {
                        if (onError != null)
                        {
                            onError(offer, code);
                        }
                    });
                return;
            }

            // SpendInventory would silently spend nothing, so checking here lets onError report
            // InsufficientCoins instead.
            if (!CanPurchaseOffer(offer))
            {
                if (onError != null)
                {
                    onError(offer, InsufficientCoins);
                }
                return;
            }
            // Coins are spent before items are granted, and the offer key is passed as the
            // spending reason.
            _inventory.SpendInventory(InventoryItems.Coins, ((OfferDescription)offer)._Cost, offer.Key());
            Grant(offer, onSuccess);
        }

        /// <summary>
        /// Temporal items extend the player's timer; everything else goes into the inventory.
        /// </summary>
        private void Grant(IOffer offer, OnOfferDelegate onSuccess)
        {
            foreach (KeyValuePair<IContentItem, int> item in offer.Items())
            {
                // Temporal items are recognised by runtime type. Any other item must be an
                // IInventoryItem, or the cast throws.
                TemporalItem temporal = item.Key as TemporalItem;
                if (temporal != null)
                {
                    // Duration scales with quantity: an item with a 30-minute default bought twice
                    // extends the timer by an hour.
                    _temporals.Extend(temporal, temporal.DefaultInitialDuration() * item.Value);
                }
                else
                {
                    _inventory.AddInventory((IInventoryItem)item.Key, item.Value);
                }
            }
            if (onSuccess != null)
            {
                onSuccess(offer);
            }
        }
    }
}
