// Stand-in for the analytics service: sends nothing, keeps the last UI behaviour reported.
public class CopernicusObject
{
    public static CopernicusObject instance = new CopernicusObject();

    /// <summary>The last ReportUIBehavior call: source, screen, element, action.</summary>
    public string[] LastUIBehavior { get; private set; }

    public void ReportUIBehavior(string source, string screen, string element, string action)
    {
        LastUIBehavior = new[] { source, screen, element, action };
    }

    public void ReportSendGift(Bejeweled.Content.GiftDescription gift)
    {
    }
}
