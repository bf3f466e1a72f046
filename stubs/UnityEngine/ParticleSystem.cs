// Stand-in for Unity's ParticleSystem: no particles are simulated; play state and the start settings are kept.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;

        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public int maxParticles { get; set; } = 1000;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = false;
            }
        }

        // Removes the live particles; emission goes on if the system is playing.
        public void Clear(bool withChildren = true)
        {
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }
    }
}
