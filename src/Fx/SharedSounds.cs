using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace Fx
{
    /// <summary>
    /// A view singleton that holds a shared stop audio clip. Its game object survives scene loads
    /// once it has been created.
    /// </summary>
    public class SharedSounds : AbstractMonoView<SharedSounds>
    {
        public AudioClip StopAudioClip;
        
        protected override void OnCreated()
        {
            base.OnCreated();
            DontDestroyOnLoad(gameObject);
        }
    }
}
