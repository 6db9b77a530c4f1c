// Stand-in for Unity's Input. There is no touch screen or mouse: the pointer reports nothing. Keys
// come from the host: PressKeyForNextFrame(key) makes GetKeyDown true during the next frame (the
// start sends the Android back key as Escape).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Key -> the frame in which it goes down.
        private static readonly Dictionary<KeyCode, int> _downFrame = new Dictionary<KeyCode, int>();

        /// <summary>Host side: the key goes down during the next frame only.</summary>
        public static void PressKeyForNextFrame(KeyCode key)
        {
            _downFrame[key] = Time.frameCount + 1;
        }

        private static int DownFrame(KeyCode key)
        {
            int frame;
            if (!_downFrame.TryGetValue(key, out frame))
            {
                return -1;
            }
            if (Time.frameCount < frame - 1)
            {
                // The clock was reset (a new test): a press from before it is dropped.
                _downFrame.Remove(key);
                return -1;
            }
            return frame;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return DownFrame(key) == Time.frameCount;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
