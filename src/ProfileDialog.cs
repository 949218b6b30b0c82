/// <summary>
/// The player profile dialog; it tells whether one is open.
/// </summary>
public class ProfileDialog : Dialog
{
    private static int openCount;

    private void Awake()
    {
        openCount++;
    }

    private void OnDestroy()
    {
        openCount--;
    }

    public static bool ProfileDialogIsOpen()
    {
        return openCount > 0;
    }
}
