/*
 * Plays the board's sounds by clip name (Resources Match3/Sounds/<name>) through the scene's audio
 * source. Shot plays a clip at most once per frame; ShotForced plays it after a delay whatever else
 * played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class AudioAssistant : MonoBehaviour
    {
        public static AudioAssistant main;

        public AudioSource source;

        /// <summary>
        /// Maps each clip name to the frame it last played in; Shot uses it to drop repeats within
        /// one frame.
        /// </summary>
        private readonly Dictionary<string, int> _lastFrame = new Dictionary<string, int>();

        void Awake()
        {
            main = this;
            // Uses the source set on the component if there is one, then an AudioSource on the
            // same object, and adds a new one only when neither exists.
            if (source == null)
            {
                source = GetComponent<AudioSource>();
            }
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
        }

        void OnDestroy()
        {
            if (main == this)
            {
                main = null;
            }
        }

        public static void Shot(string clip)
        {
            if (main == null)
            {
                return;
            }
            int frame;
            // For example, two chips that break in frame 120 both call Shot with "ChipCrush". The
            // first plays and records 120; the second finds 120 and returns.
            if (main._lastFrame.TryGetValue(clip, out frame) && frame == Time.frameCount)
            {
                return;
            }
            main.Play(clip);
        }

        public static void ShotForced(string clip, float delay)
        {
            if (main == null)
            {
                return;
            }
            // Skips the per-frame check. Play still records the frame, so a Shot of the same clip
            // later in that frame is dropped.
            main.StartCoroutine(main.PlayLater(clip, delay));
        }

        private IEnumerator PlayLater(string clip, float delay)
        {
            // With a delay of zero or less, the clip plays on the coroutine's first step, in the
            // same frame.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            Play(clip);
        }

        private void Play(string clip)
        {
            // The frame is recorded before the clip is loaded, so a clip that fails to load still
            // blocks repeats for that frame.
            _lastFrame[clip] = Time.frameCount;
            AudioClip c = Resources.Load<AudioClip>("Match3/Sounds/" + clip);
            if (c != null)
            {
                source.PlayOneShot(c);
            }
        }
    }
}
