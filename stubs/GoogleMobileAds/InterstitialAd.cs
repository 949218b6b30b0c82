// Stands in for GoogleMobileAds.Api.InterstitialAd and the ad server behind it: no ad is served unless the host sets ServeAds.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        /// <summary>Whether the ad server fills requests; false (no fill) until the host sets it, and again after EngineLoop.Reset.</summary>
        internal static bool ServeAds;
        /// <summary>The request of the latest LoadAd call.</summary>
        internal static AdRequest LastRequest;

        private bool loaded;

        static InterstitialAd()
        {
            EngineLoop.Resetting += () =>
            {
                ServeAds = false;
                LastRequest = null;
            };
        }

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>The server's answer arrives on the next frame: OnAdLoaded if served, else OnAdFailedToLoad.</summary>
        public void LoadAd(AdRequest request)
        {
            LastRequest = request;
            bool served = ServeAds;
            NextFrame(() =>
            {
                loaded = served;
                if (served)
                {
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                }
            });
        }

        /// <summary>Shows a loaded ad once; the player closes it on the next frame. Does nothing when not loaded.</summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            NextFrame(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        private static void NextFrame(Action action)
        {
            int frame = EngineLoop.FrameCount;
            EngineLoop.AddTween(dt =>
            {
                if (EngineLoop.FrameCount == frame)
                {
                    return true;
                }
                action();
                return false;
            });
        }
    }
}
