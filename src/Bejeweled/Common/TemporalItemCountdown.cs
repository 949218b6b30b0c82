/*
 * Supplies a countdown by asking the local player's temporals how long the inspector-assigned item
 * has left, and tells the display whether to force hours.
 */
using System;
using Bejeweled.Content;
using UnityEngine;

namespace Bejeweled.Common
{
    /// <summary>The time left on one of the player's temporal items.</summary>
    public class TemporalItemCountdown : MonoBehaviour, ICountdownProvider
    {
        [SerializeField] private TemporalItem item = null;
        [SerializeField] private bool displayHours = false;

        public TimeSpan GetTimeRemaining()
        {
            return App.LocalPlayer.Profile.GetTemporals().TimeRemaining(item);
        }

        public bool ShouldOverrideDisplayToUseHours()
        {
            return displayHours;
        }
    }
}
