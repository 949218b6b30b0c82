/// <summary>
/// The cheat that shows every positive thought in turn: each greeting and message of the current
/// character in order, then the other character's.
/// </summary>
public class PositiveThinkingCheatUtil
{
    public static readonly PositiveThinkingCheatUtil Instance = new PositiveThinkingCheatUtil();

    private bool isCat = true;
    private int greetingIndex = -1;
    private int messageIndex = -1;

    /// <summary>Steps to the next greeting and message, switching character after the last of the current one.</summary>
    public void CheckToSwitchCharacters(int messageCatCount, int greetingsCatCount, int messageCrowCount, int greetingsCrowCount)
    {
        int greetings = isCat ? greetingsCatCount : greetingsCrowCount;
        int messages = isCat ? messageCatCount : messageCrowCount;
        if (greetingIndex + 1 >= greetings && messageIndex + 1 >= messages)
        {
            isCat = !isCat;
            greetingIndex = -1;
            messageIndex = -1;
            greetings = isCat ? greetingsCatCount : greetingsCrowCount;
            messages = isCat ? messageCatCount : messageCrowCount;
        }
        if (greetingIndex + 1 < greetings)
        {
            greetingIndex++;
        }
        if (messageIndex + 1 < messages)
        {
            messageIndex++;
        }
    }

    public bool GetIsCat()
    {
        return isCat;
    }

    public int GetNextGreetingIndex()
    {
        return greetingIndex;
    }

    public int GetNextMessageIndex()
    {
        return messageIndex;
    }
}
