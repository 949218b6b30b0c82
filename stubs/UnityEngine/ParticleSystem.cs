// Stand-in for UnityEngine.ParticleSystem: an effect emitter; nothing is drawn here.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Stop()
        {
        }
    }
}
