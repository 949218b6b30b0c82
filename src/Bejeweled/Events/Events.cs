namespace Bejeweled.Events
{
    /// <summary>Sent by SceneNavigator once a level's scene has loaded.</summary>
    public class LevelLoaded
    {
    }

    /// <summary>Sent by SceneNavigator when the current level is left.</summary>
    public class LevelUnloaded
    {
    }

    /// <summary>Sent by ConstellationController when a star fill has ended.</summary>
    public class ConstellationDoneFilling
    {
        public Bejeweled.Content.Proto.Constellations.ConstellationDescription ConstellationDesc;
    }

    /// <summary>Sent by ConstellationController once a whole constellation is shown complete.</summary>
    public class ConstellationComplete
    {
        public Bejeweled.Content.Proto.Constellations.ConstellationDescription ConstellationDesc;
    }

    /// <summary>Sent by HomeMenu before a level starts: the player's constellation progress.</summary>
    public class ConstellationsMetadata
    {
        public int PendingStars;
        public int CurrentConstellationIndex;
        public int CurrentSubConstellationIndex;
    }
}
