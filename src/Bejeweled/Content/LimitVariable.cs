namespace Bejeweled.Content
{
    /// <summary>
    /// What a level limit counts.
    /// </summary>
    public enum LimitVariable
    {
        Move,
        Time
    }

    public static class LimitTypes
    {
        public const LimitVariable LEVELTIME = LimitVariable.Time;
    }
}
