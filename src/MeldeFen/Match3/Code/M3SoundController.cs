/*
 * Plays game sounds through the UI controller at 60% of the given volume, and drops any repeat of
 * the same clip within 80 ms of its last play.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code
{
    public class M3SoundController : MonoBehaviour
    {
        /// <summary>
        /// Last play time of each clip in ticks; a clip never played reads as 0, so its first play
        /// always passes.
        /// </summary>
        private readonly Dictionary<AudioClip, long> _timers = new Dictionary<AudioClip, long>();

        public AudioSource Source;

        public void Play([NotNull] AudioClip audioClip, float volume = 1)
        {
            var now = DateTime.Now.Ticks;
            long lastTime;
            _timers.TryGetValue(audioClip, out lastTime);
            if (DateTime.Now.Ticks - lastTime < TimeSpan.TicksPerMillisecond * 80)
            {
                return;
            }
            Singleton<M3Core>.Instance.UIController.PlayOneShot(audioClip, volume*0.6f);
            _timers[audioClip] = now;
        }

        /// <summary>
        /// Bombs get the explosion clip; every other token gets the pop clip.
        /// </summary>
        public void PlayPop([NotNull] AbstractToken first)
        {
            if (first.IsBomb)
            {
                Play(CellMechanicNode.Instance.Explosion);
            }
            else
            {
                Play(CellMechanicNode.Instance.TokenPopSound);
            }
        }

    }
}
