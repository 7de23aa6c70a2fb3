// Stand-in for Unity's legacy Animation, AnimationClip and AnimationState: clips are named and kept, a state
// per clip holds time and speed; nothing is animated or sampled.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] private List<string> m_ClipNames = new List<string>();
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_ClipNames.IndexOf(name);
            return i < 0 ? null : m_Clips[i];
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_States.TryGetValue(name, out state) && GetClip(name) != null)
                {
                    state = new AnimationState();
                    m_States[name] = state;
                }
                return state;
            }
        }

        // Plays the named clip (nothing is animated); false (and an error) when there is no such clip.
        public bool Play(string animation)
        {
            if (this[animation] != null) return true;
            Debug.LogError("Animation.Play: " + name + " has no clip called " + animation + ".");
            return false;
        }
    }

    public sealed class AnimationClip : Object
    {
        // Applies the clip's curves at time to go; stand-in clips have no curves.
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState()
        {
            speed = 1f;
        }

        public float time { get; set; }
        public float speed { get; set; }
    }
}
