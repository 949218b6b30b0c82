using UnityEngine;

/// <summary>
/// The age gate: the age the player entered (0 until then), kept across launches, and whether
/// it is old enough for ads that are not child-directed.
/// </summary>
public class AgeCompliance
{
    private const string UserAgeKey = "UserAge";
    private const int MinimumAge = 13;

    private static readonly AgeCompliance instance = new AgeCompliance();

    public static AgeCompliance GetInstance()
    {
        return instance;
    }

    public int UserAge
    {
        get { return PlayerPrefs.GetInt(UserAgeKey, 0); }
        set { PlayerPrefs.SetInt(UserAgeKey, value); }
    }

    /// <summary>False while no age has been entered.</summary>
    public bool IsAgeCompliant()
    {
        return UserAge >= MinimumAge;
    }
}
