// Stand-in for Unity's ParticleSystem: playing state only (no particles); with children, as Unity's default.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            Set(withChildren, true);
        }

        public void Stop()
        {
            Set(true, false);
        }

        private void Set(bool withChildren, bool playing)
        {
            if (!withChildren)
            {
                m_Playing = playing;
                return;
            }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                ps.m_Playing = playing;
        }
    }
}
