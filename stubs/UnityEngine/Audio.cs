// Stand-in for UnityEngine: audio keeps state only (what plays, for how long); no sound is made.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal readonly float length;

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }

        internal static void Reset()
        {
            volume = 1f;
            pause = false;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        /// <summary>
        /// Unity exposes loop as a public property; here it is internal, so scripts cannot make a
        /// source loop.
        /// </summary>
        internal bool loop;
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();
        private readonly List<float> oneShotLeft = new List<float>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float time { get; set; }

        public bool isPlaying
        {
            get { return _playing && clip != null && (loop || time < clip.length); }
        }

        /// <summary>Starts from the time set while stopped (Stop and a clip's end reset it to 0);
        /// a playing source starts over.</summary>
        public void Play()
        {
            if (_playing) time = 0;
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
            time = 0;
        }

        public void Pause()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// volumeScale is ignored here, unlike Unity; a one-shot only counts down its clip's
        /// length.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShots.Add(clip);
            oneShotLeft.Add(clip.length);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayClipAtPoint(clip, position, 1f);
        }

        /// <summary>Plays the clip from a temporary object that is destroyed when the clip ends, as Unity does.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            source.destroyWhenDone = true;
        }

        internal bool destroyWhenDone;

        /// <summary>Playing sources move on by real time, unless the listener is paused.</summary>
        internal static void Advance()
        {
            if (AudioListener.pause) return;
            foreach (AudioSource s in Engine.Live<AudioSource>().ToList())
            {
                if (s._playing && s.clip != null)
                {
                    s.time += Time.unscaledDeltaTime;
                    if (s.loop && s.clip.length > 0) s.time %= s.clip.length;
                    else if (s.time >= s.clip.length)
                    {
                        s._playing = false;
                        s.time = 0;
                    }
                }
                for (int i = s.oneShotLeft.Count - 1; i >= 0; i--)
                {
                    s.oneShotLeft[i] -= Time.unscaledDeltaTime;
                    if (s.oneShotLeft[i] <= 0)
                    {
                        s.oneShotLeft.RemoveAt(i);
                        s.oneShots.RemoveAt(i);
                    }
                }
                if (s.destroyWhenDone && !s._playing) Object.Destroy(s.gameObject);
            }
        }
    }
}
