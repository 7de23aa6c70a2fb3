// Stand-in for Unity's ParticleSystem: there are no particles and nothing reads whether one plays, so Play
// and Stop change nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Play(bool withChildren)
        {
        }

        public void Stop()
        {
        }
    }
}
