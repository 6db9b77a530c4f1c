// Stand-in for Unity's ParticleSystem: nothing is emitted or drawn, so it is never playing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Clear()
        {
        }
    }
}
