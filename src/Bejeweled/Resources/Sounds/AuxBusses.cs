namespace Bejeweled.Resources.Sounds
{
    /// <summary>
    /// Ids of the sound engine's aux busses that charms are sent to.
    /// </summary>
    public static class AuxBusses
    {
        public const uint CHARM_KEYBOARD = 2810845966u;
        public const uint CHARM_TAG = 1323893596u;
        public const uint GIFT_MESSAGE = 1589723660u;
    }
}
