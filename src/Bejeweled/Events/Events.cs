using System.Collections.Generic;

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

    /// <summary>Sent by AgeCompliance when the age service has confirmed the player's age.</summary>
    public class NimbleRefreshAgeSuccess
    {
    }

    /// <summary>Sent by AgeCompliance when the age service could not be reached.</summary>
    public class NimbleRefreshAgeFailure
    {
    }

    /// <summary>Sent by a boost button with none left: opens crafting for the boost.</summary>
    public class CraftingDeeplink
    {
        public Bejeweled.Content.BoostDescription boostDescription;
        public bool fromBoostWheel;
    }

    /// <summary>Sent by the debug cheat that resets the player's profile.</summary>
    public class ResetPlayerProfileCheat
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

    /// <summary>Sent by MessageCell when the player accepts received gifts.</summary>
    public class SocialGiftsAccepted
    {
    }

    /// <summary>Sent when a full-screen view (live hub, store) covers the screen.</summary>
    public class ScreenVeilEnabled
    {
    }

    /// <summary>Sent when that view closes again.</summary>
    public class ScreenVeilDisabled
    {
    }

    /// <summary>Sent by GameService with the outcome of a reward claim.</summary>
    public class GameClaimService
    {
        public enum ClaimResult
        {
            Success,
            InventoryError,
            MalformedData,
            Failed
        }

        public ClaimResult Status;
    }

    /// <summary>An analytics event of the UI: what was shown or clicked, and from where.</summary>
    public class UIBehavior
    {
        public string Source;
        public string Subtype;
        public string Subtype2;
        public string EventType;
    }

    /// <summary>Sent after coins were spent on an offer.</summary>
    public class VirtualCurrencySpent
    {
        public Bejeweled.IOffer Offer;
        public string SubType;
    }

    /// <summary>Sent after the player's data has loaded from the server.</summary>
    public class NetworkDataLoaded
    {
    }

    /// <summary>Sent when charms are granted to the player: which, how many and why.</summary>
    public class CharmAwarded
    {
        public enum Type
        {
            PurchasedChest
        }

        public string Charm;
        public int Count;
        public Type Source;
    }

    /// <summary>Sent by CharmWidget when the player clicks a charm.</summary>
    public class CharmClicked
    {
        public CharmDescription description;
    }

    /// <summary>Sent by CategoryIcon when the player clicks a charm keyboard category.</summary>
    public class CharmCategoryClicked
    {
        public CharmCategoryDescription category;
    }

    /// <summary>Sent when a player's charm tag has changed.</summary>
    public class CharmTagUpdated
    {
    }

    /// <summary>Sent when the map moves to another island.</summary>
    public class IslandMoved
    {
    }

    /// <summary>An analytics event: charms the player equipped, removed or sent.</summary>
    public class PlayerUsedCharms
    {
        public enum Type
        {
            Hub,
            CharmsMessageOnly,
            GiftWithMessage
        }

        public enum SubType
        {
            Equip,
            Removed,
            Used,
            Unused
        }

        public readonly Type type;
        public readonly SubType subType;
        public readonly List<string> charms;
        public readonly string recipientUid;

        public PlayerUsedCharms(Type type, SubType subType, List<string> charms, string recipientUid)
        {
            this.type = type;
            this.subType = subType;
            this.charms = charms;
            this.recipientUid = recipientUid;
        }
    }
}
