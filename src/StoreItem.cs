using System;
using Bejeweled;
using UnityEngine;


/**
 * This is a class representing an item in a store.
 */
[Serializable]
public class StoreItem
{

    // The offer description for this store item
    public OfferDescription offer;
    // The optional upsell label for this store item
    public UpsellType upsellType;


    /**
     * Creates a store item from string in the form of 'offer_key,upsell_type'
     * @return the store item, or null if parsing fails
     */
    public static StoreItem FromString(string storeItemString)
    {
        // A null or empty string returns null, and callers skip null items.
        if (String.IsNullOrEmpty(storeItemString))
        {
            return null;
        }

        UpsellType upsellType = UpsellType.None;
        // Only the first two comma-separated parts are read; anything after them is ignored.
        if (storeItemString.Contains(","))
        {
            // parse upsell type
            string[] split = storeItemString.Split(',');
            storeItemString = split[0];
            try
            {
                // An upsell name that is not recognised is logged, and the item keeps None instead
                // of failing.
                upsellType = (UpsellType) Enum.Parse(typeof (UpsellType), split[1]);
            }
            catch
            {
                Debug.LogError("Cannot parse store item upsell type " + split[1]);
            }
        }
        else if (storeItemString.Contains("*"))
        {
            // Asterisks are removed only when there is no comma.
            storeItemString = storeItemString.Replace("*", string.Empty);
        }

        return new StoreItem
        {
            upsellType = upsellType,
            offer = OfferDescription.FromOfferKey(storeItemString),
        };
    }

     /**
     * Enumeration for the possible types of upsells for an item in the store.
     */
    public enum UpsellType
    {
        None,
        BestValue,
        Popular,
        Sale
    }


}
