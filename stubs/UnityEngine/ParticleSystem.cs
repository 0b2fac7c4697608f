// Stand-in for Unity's UnityEngine.ParticleSystem: no particles, keeps its play state in game time (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float startRotation
            {
                get { return m_system.m_startRotation; }
                set { m_system.m_startRotation = value; }
            }
        }

        // Unity's defaults are a 5 s looping system; one-shot effects are what the game waits on, so 1 s, not looping.
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool enableEmission = true;
        public uint randomSeed;
        public int particleCount;

        [SerializeField] private float m_startRotation;
        private bool m_playing;
        private float m_startTime;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return m_playing && (loop || Time.time - m_startTime < duration); }
        }

        // Seconds since the system started playing.
        public float time
        {
            get { return Time.time - m_startTime; }
            set { m_startTime = Time.time - value; }
        }

        public bool isEmitting
        {
            get { return isPlaying && enableEmission; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_playing = true;
                ps.m_startTime = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.particleCount = 0;
            }
        }

        public void Emit(int count)
        {
            particleCount += count;
        }

        // Unity leaves the systems paused at the simulated time; nothing is drawn here, so they just stop.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            Stop(withChildren);
        }

        private ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
