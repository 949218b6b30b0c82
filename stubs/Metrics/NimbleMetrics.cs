// Stand-in for the platform analytics service: sends nothing, keeps the last social request logged.
public class NimbleMetrics
{
    public static NimbleMetrics Instance = new NimbleMetrics();

    /// <summary>The last LogSocialRequest call: gift key and recipient count.</summary>
    public string LastSocialRequestKey { get; private set; }
    public int LastSocialRequestCount { get; private set; }

    public void LogSocialRequest(string giftKey, int count)
    {
        LastSocialRequestKey = giftKey;
        LastSocialRequestCount = count;
    }
}
