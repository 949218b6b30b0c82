// Stands in for GoogleMobileAds.Api.MobileAds: initialization finishes at once and does nothing.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }
}
