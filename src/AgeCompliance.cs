using Bejeweled;
using Bejeweled.Events;
using UnityEngine;

/// <summary>
/// The age gate: the age the player entered (0 until then), kept across launches, and whether
/// it is old enough for ads that are not child-directed. The age service confirms each age
/// entered; NimbleRefreshAgeSuccess or NimbleRefreshAgeFailure reports its answer.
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
        set
        {
            PlayerPrefs.SetInt(UserAgeKey, value);
            Initialize();
        }
    }

    /// <summary>Asks the age service again about the age entered.</summary>
    public void Initialize()
    {
        NimbleBridge_DataConnect.GetComponent().RefreshAge(UserAge, OnAgeRefreshed);
    }

    private void OnAgeRefreshed(bool success, int age)
    {
        if (success)
        {
            PlayerPrefs.SetInt(UserAgeKey, age);
        }
        // The age may be entered before the app has started (nothing listens then).
        if (App.Instance == null)
        {
            return;
        }
        if (success)
        {
            App.Instance.EventManager.SendEvent(new NimbleRefreshAgeSuccess());
        }
        else
        {
            App.Instance.EventManager.SendEvent(new NimbleRefreshAgeFailure());
        }
    }

    /// <summary>False while no age has been entered.</summary>
    public bool IsAgeCompliant()
    {
        return UserAge >= MinimumAge;
    }
}
