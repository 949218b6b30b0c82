/*
 * Serializable pulse settings: scale factor, duration and LeanTween easing type.
 */
#region Using Declarations
using UnityEngine;
#endregion

[System.Serializable]
public class PulseConfiguration {
    public float pulseScale = 1.15f;
    public float pulseTime = 0.35f;
    public LeanTweenType pulseTween = LeanTweenType.easeOutCubic;
}
