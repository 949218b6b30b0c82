// Stands in for GoogleMobileAds.Api.AdFailedToLoadEventArgs: the reason an ad did not load.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
