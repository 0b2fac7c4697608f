// Stand-in for Unity's UnityEngine.AudioSource: no sound, plays for the clip's length in game time (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        private bool m_playing;
        private float m_startTime;

        public bool isPlaying
        {
            get { return m_playing && clip != null && (loop || Time.time - m_startTime < clip.length); }
        }

        public void Play()
        {
            m_playing = true;
            m_startTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }
}
