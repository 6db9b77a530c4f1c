// Stand-in for Unity's ParticleSystem: nothing is emitted or drawn.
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
