/// <summary>
/// Holds tunable name fragments for video placements and rewards and builds full keys from them by
/// prefix and player segment. CreateSSTKey(true, minimumLevel) returns
/// "video-spender-minimumLevel", and with false it returns "video-nonSpender-minimumLevel".
/// </summary>
public class VideoSSTValues
{
    private const string prefix = "video-";
    private const string spender = "spender-";
    private const string nonSpender = "nonSpender-";

    public const string minimumDays = "minimumDays";
    public const string minimumLevel = "minimumLevel";
    public const string outOfLivesPlacement = "outOfLivesPlacement";
    public const string craftingTimePlacement = "craftingTimePlacement";
    public const string surpriseChickenFeedPlacement = "surpriseChickenFeedPlacement";
    public const string eggPrizeMultiplierPlacement = "eggPrizeMultiplierPlacement";
    public const string playWithExtraMovesPlacement = "playWithExtraMovesPlacement";
    public const string outOfLivesReward = "outOfLivesReward";
    public const string craftingTimeReward = "craftingTimeReward";
    public const string surpriseChickenFeedReward = "surpriseChickenFeedReward";

    public static string CreateSSTKey(bool isSpender, string key)
    {
        return prefix + (isSpender ? spender : nonSpender) + key;
    }
}
