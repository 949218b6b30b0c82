using Bejeweled;
using Bejeweled.Content;
using UnityEngine;

/// <summary>
/// Locks a live hub nav button until the player has unlocked a feature (an unlockable such as
/// the social feature unlock, named by its key).
/// </summary>
public class FeatureUnlockLockChecker : LiveHubNavButtonLockChecker
{
    [SerializeField] private string featureUnlockKey;

    public override bool IsLocked()
    {
        UnlockableInventoryItem feature = ConstellationUnlockables.FromKey(featureUnlockKey);
        return !App.LocalPlayer.Profile.GetInventory().IsUnlocked(feature);
    }
}
