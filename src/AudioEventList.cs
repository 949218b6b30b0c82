/// <summary>
/// Names of the sound engine's events.
/// </summary>
public static class AudioEventList
{
    /// <summary>
    /// Each string is an event name for the sound engine and must match that event exactly. The
    /// constant names are only its upper-case form.
    /// </summary>
    public const string PLAY_CHARMS_CHARMKEYBOARD_OPEN = "Play_Charms_CharmKeyboard_Open";
    public const string PLAY_CHARMS_EXITKEYBOARD_TOPROFILE = "Play_Charms_ExitKeyboard_ToProfile";
    public const string PLAY_CHARMS_EXITKEYBOARD_TOINVENTORY = "Play_Charms_ExitKeyboard_ToInventory";
    public const string PLAY_POL_EXTRAMOVES_GAMEPLAYRESUMED = "Play_POL_ExtraMoves_GameplayResumed";
    public const string PLAY_POL_EXTRAMOVES_GAMEPLAYRESUMED_DAILYCHALLENGE = "Play_POL_ExtraMoves_GameplayResumed_DailyChallenge";
}
