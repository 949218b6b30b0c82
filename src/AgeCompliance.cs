using Bejeweled;
using Bejeweled.Events;
using UnityEngine;

/// <summary>
/// The age gate: the age the player entered (0 until then), kept across launches, and whether
/// it passes the age limit of ads that are not child-directed and of social features. The age
/// service confirms each age entered; NimbleRefreshAgeSuccess or NimbleRefreshAgeFailure reports
/// its answer.
/// </summary>
public class AgeCompliance
{
    private const string UserAgeKey = "UserAge";
    private const string ConfirmedAgeKey = "ConfirmedUserAge";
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
            PlayerPrefs.SetInt(ConfirmedAgeKey, age);
            App.Instance.EventManager.SendEvent(new NimbleRefreshAgeSuccess());
        }
        else
        {
            App.Instance.EventManager.SendEvent(new NimbleRefreshAgeFailure());
        }
    }

    /// <summary>False until the age service has confirmed an age at the limit.</summary>
    public bool IsAgeCompliant()
    {
        return PlayerPrefs.GetInt(ConfirmedAgeKey, 0) >= MinimumAge;
    }
}
