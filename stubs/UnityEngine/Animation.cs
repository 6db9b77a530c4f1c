// Stand-in for Unity's legacy Animation component. Nothing is played: Play answers that nothing
// started, and isPlaying stays false, so scripts that wait for an animation to finish go on at once.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying
        {
            get { return false; }
        }

        public bool Play(string animation)
        {
            return false;
        }

        public void PlayQueued(string animation)
        {
        }

        public void Stop()
        {
        }
    }
}
