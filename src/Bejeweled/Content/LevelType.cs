/*
 * Tells campaign levels apart from daily challenge levels.
 */
namespace Bejeweled.Content
{
    public enum LevelType
    {
        Campaign,
        DailyChallenge
    }
}
