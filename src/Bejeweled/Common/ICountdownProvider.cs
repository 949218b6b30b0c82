using System;

namespace Bejeweled.Common
{
    /// <summary>A countdown a timer display shows; implemented by UnityEngine.Objects.</summary>
    public interface ICountdownProvider
    {
        TimeSpan GetTimeRemaining();

        /// <summary>True to show hours even from a day on.</summary>
        bool ShouldOverrideDisplayToUseHours();
    }
}
