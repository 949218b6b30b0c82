// Stand-in for the platform analytics service: accepts the calls and sends nothing.
public class NimbleMetrics
{
    public static NimbleMetrics Instance = new NimbleMetrics();

    public void LogSocialRequest(string giftKey, int count)
    {
    }
}
