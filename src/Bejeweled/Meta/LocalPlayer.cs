/*
 * Creates the profile first and hands it to the metagame, so both share one profile for the
 * player's lifetime.
 */
using Bejeweled.Meta.Proto.Constellations;

namespace Bejeweled.Meta
{
    public class LocalPlayer : ILocalPlayer
    {
        public LocalPlayer()
        {
            Profile = new ConstellationsPlayerProfile();
            Metagame = new Metagame(Profile);
        }

        public IPlayerProfile Profile { get; private set; }

        public IMetagame Metagame { get; private set; }
    }
}
