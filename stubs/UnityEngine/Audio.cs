// Stand-in for Unity's AudioSource, AudioClip and AudioRolloffMode: no sound; playback is kept as state on Time.time.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public sealed class AudioClip : Object
    {
        // A placeholder clip lasts one second.
        private float m_Length = 1f;

        public float length
        {
            get { return m_Length; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;
        private float position;
        private float m_Pitch = 1f;

        public AudioClip clip { get; set; }
        private float m_Volume = 1f;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                float t = time;
                m_Pitch = value;
                time = t;
            }
        }

        // Seconds into the clip: runs with Time.time at the pitch's rate while playing.
        public float time
        {
            get
            {
                if (!playing)
                {
                    return position;
                }
                float t = position + (Time.time - startTime) * Mathf.Abs(m_Pitch);
                if (clip != null && clip.length > 0)
                {
                    t = loop ? t % clip.length : Mathf.Min(t, clip.length);
                }
                return t;
            }
            set
            {
                position = value;
                startTime = Time.time;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (playing && (clip == null || (!loop && time >= clip.length)))
                {
                    Stop();
                }
                return playing;
            }
        }

        // Plays from the position set while stopped, or restarts a playing clip; no clip plays nothing.
        public void Play()
        {
            time = playing ? 0f : position;
            playing = clip != null;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }
    }
}
