using System;
using UnityEngine;

/// <summary>
/// Keeps the chests the store offers today: one offer key per slot and the day they were rolled.
/// </summary>
public class StoreChestManager
{
    private const string RefreshDayKey = "StoreChestRefreshDay";
    private const string OfferKeyPrefix = "StoreChestOffer";

    public static readonly StoreChestManager instance = new StoreChestManager();

    public bool HasStoreRefreshedToday()
    {
        return PlayerPrefs.GetString(RefreshDayKey, string.Empty) == Today();
    }

    /// <summary>
    /// The offer key saved for the slot, or "" when none is.
    /// </summary>
    public string GetOfferString(int slot)
    {
        return PlayerPrefs.GetString(OfferKeyPrefix + slot, string.Empty);
    }

    public void SetOfferString(int slot, string offerKey)
    {
        PlayerPrefs.SetString(OfferKeyPrefix + slot, offerKey);
        PlayerPrefs.Save();
    }

    public void SetStoreChestRefreshDay()
    {
        PlayerPrefs.SetString(RefreshDayKey, Today());
        PlayerPrefs.Save();
    }

    private static string Today()
    {
        return DateTime.Now.ToString("yyyy-MM-dd");
    }
}
