// Stand-in for Unity's UnityEngine.Audio: mixers keep their exposed parameters; no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        private AudioMixer m_AudioMixer;

        // Every group belongs to a mixer; a blank group gets its own.
        public AudioMixer audioMixer
        {
            get
            {
                if (m_AudioMixer == null)
                {
                    m_AudioMixer = new AudioMixer();
                }
                return m_AudioMixer;
            }
        }
    }
}
