/*
 * Gives access to the local player's profile and metagame.
 */
namespace Bejeweled
{
    public interface ILocalPlayer
    {
        IPlayerProfile Profile { get; }
        IMetagame Metagame { get; }
    }
}
