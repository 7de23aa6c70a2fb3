using System;
using System.IO;
using System.Linq;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AudioManagerTests
    {
        [Fact]
        public void MusicSwitchedOffMutesAChannelOpenedLaterUntilSwitchedOn()
        {
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Engine.Reset(data, data, false);
            var clip = AudioClip.Create("Music", 44100, 1, 44100, false);

            AudioManager.Instance.EnableMusic(false);
            AudioManager.Instance.PlayInBackground(0, clip);
            var channel = AudioManager.Instance.GetComponents<AudioSource>().Single(s => s.clip == clip);
            Assert.True(channel.isPlaying);
            Assert.True(channel.mute);

            AudioManager.Instance.EnableMusic(true);
            Assert.False(channel.mute);
        }
    }
}
