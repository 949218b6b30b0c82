using System.Collections.Generic;
using Bejeweled.Persistence;

namespace Bejeweled
{
    public interface IPlayerProfile
    {
        IPlayerInventory GetInventory();
        IPlayerStats GetStats();
        IPlayerTemporals GetTemporals();
        IPlayerCounters GetCounters();
        LevelProgress GetLevelProgress();
        /// <summary>
        /// Charm ids, most recent first.
        /// </summary>
        List<string> GetRecentlyUsedCharms();
        void AddRecentlyUsedCharms(List<string> charms);
        bool CanPurchaseOffer(IOffer offer);
        /// <summary>
        /// Calls exactly one of the callbacks (each may be null); the offer's items are granted
        /// before onSuccess.
        /// </summary>
        void PurchaseOffer(IOffer offer, OnOfferDelegate onSuccess, OnMTXErrorDelegate onError, OnOfferDelegate onDeferred);
    }
}
