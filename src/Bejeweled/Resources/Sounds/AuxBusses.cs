namespace Bejeweled.Resources.Sounds
{
    /// <summary>
    /// The sound engine's aux busses. CharmTagDisplay imports this namespace; the callers pass the
    /// bus ids as numbers, so none is named here.
    /// </summary>
    public static class AuxBusses
    {
    }
}
