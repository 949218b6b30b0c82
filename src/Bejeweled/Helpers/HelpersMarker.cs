namespace Bejeweled.Helpers
{
    /// <summary>PointOfLossDialog imports this namespace but uses nothing from it; this keeps it declared.</summary>
    internal static class HelpersMarker
    {
    }
}
