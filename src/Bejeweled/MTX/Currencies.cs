namespace Bejeweled.MTX
{
    /// <summary>
    /// What an offer is paid with: the player's coins, or real money through the platform store.
    /// </summary>
    public enum Currencies
    {
        Gold,
        RealMoney
    }
}
