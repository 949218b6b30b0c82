// Stand-in for the analytics service's names of the places an event comes from.
public static class SourceNames
{
    public const string Persistence = "Persistence";
    public const string Map = "Map";
    public const string LiveHub = "LiveHub";
}
