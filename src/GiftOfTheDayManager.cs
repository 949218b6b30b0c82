using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gifts that can be the gift of the day, from Resources/GiftOfTheDay.
/// </summary>
public class GiftOfTheDayManager : ScriptableObject
{
    private const string ResourceFile = "GiftOfTheDay";

    private static GiftOfTheDayManager _instance;

    public List<string> giftKeys;

    public static GiftOfTheDayManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<GiftOfTheDayManager>(ResourceFile);
            }
            return _instance;
        }
    }
}
