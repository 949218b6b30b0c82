/// <summary>
/// Decides how purchases are made. Real-money offers always go through the platform store: no
/// setting or start turns on the development loop that would complete them without payment.
/// </summary>
public class MTXDecider
{
    private static readonly MTXDecider _instance = new MTXDecider();

    public static MTXDecider GetInstance()
    {
        return _instance;
    }

    public bool IsFakePurchaseLoopEnabled()
    {
        return false;
    }

    public bool IsServiceReady()
    {
        return Billing.PlatformStore.IsAvailable;
    }
}
