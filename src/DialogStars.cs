using Bejeweled;
using Bejeweled.Content;
using UnityEngine;

/// <summary>The stars of a level dialog: the first ones lit, as many as the best result earned on the level.</summary>
public class DialogStars : MonoBehaviour
{
    public GameObject[] EarnedStars;

    public void InitializeToMaxEarnedForLevel(LevelDescription level)
    {
        int index = App.LocalPlayer.Metagame.IndexFromDescription(level);
        var stars = App.LocalPlayer.Profile.GetLevelProgress().Stars;
        int earned = index >= 0 && index < stars.Count ? stars[index] : 0;
        for (int i = 0; i < EarnedStars.Length; i++)
        {
            EarnedStars[i].SetActive(i < earned);
        }
    }
}
