// Stand-in for Unity's AudioSource: it keeps its clip and settings; nothing is played, so
// isPlaying stays false.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
