using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
	/// <summary>
	/// Plays the game's sounds and lives across scene loads: looping background music on numbered
	/// channels, one AudioSource a channel, so a soundscape and a tune can play together, and the
	/// one-shot effects on a source of their own. The music and effects toggles also hold for
	/// channels opened later.
	/// </summary>
	public class AudioManager : AbstractLazySingleton<AudioManager>
	{
		private const float SmoothStopDuration = 1f;

		/// <summary>
		/// Raised once the manager's sources are ready, so the saved toggles can be applied to it.
		/// </summary>
		public static event Action OnSetupComplete;

		private readonly Dictionary<int, AudioSource> _channels = new Dictionary<int, AudioSource>();

		private AudioSource _fxSource;

		private bool _isMusicEnabled = true;

		private bool _isFxEnabled = true;

		protected override void Setup()
		{
			DontDestroyOnLoad(gameObject);
			_fxSource = gameObject.AddComponent<AudioSource>();

			if (OnSetupComplete != null)
			{
				OnSetupComplete();
			}
		}

		/// <summary>
		/// Loops the clip on the channel, in place of what the channel played. The clip the channel
		/// is already playing goes on uninterrupted, so a scene that starts its music again does not
		/// restart it.
		/// </summary>
		public void PlayInBackground(int channel, AudioClip clip)
		{
			var source = GetChannel(channel);
			// A fade from SmoothStopAllMusic ends here (its end stops the source), so it cannot stop
			// the new music later.
			DOTween.Kill(source);
			if (source.isPlaying && source.clip == clip)
			{
				return;
			}

			source.clip = clip;
			source.Play();
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (_isFxEnabled)
			{
				_fxSource.PlayOneShot(clip);
			}
		}

		public void PlayOneShot(AudioClip clip, float volume)
		{
			if (_isFxEnabled)
			{
				_fxSource.PlayOneShot(clip, volume);
			}
		}

		public void StopAllMusic()
		{
			foreach (var source in _channels.Values)
			{
				DOTween.Kill(source);
				source.Stop();
			}
		}

		/// <summary>
		/// Fades every playing channel out, then stops it. The fade's end (also when it is killed)
		/// stops the channel and gives it back its full volume for the next music.
		/// </summary>
		public void SmoothStopAllMusic()
		{
			foreach (var source in _channels.Values)
			{
				if (!source.isPlaying)
				{
					continue;
				}

				DOTween.To(() => source.volume, value => source.volume = value, 0f, SmoothStopDuration)
					.SetId(source)
					.OnKill(() =>
					{
						source.Stop();
						source.volume = 1f;
					});
			}
		}

		public void EnableMusic(bool isEnabled)
		{
			_isMusicEnabled = isEnabled;
			foreach (var source in _channels.Values)
			{
				source.mute = !isEnabled;
			}
		}

		public void EnableFx(bool isEnabled)
		{
			_isFxEnabled = isEnabled;
		}

		private AudioSource GetChannel(int channel)
		{
			AudioSource source;
			if (!_channels.TryGetValue(channel, out source))
			{
				source = gameObject.AddComponent<AudioSource>();
				source.loop = true;
				source.mute = !_isMusicEnabled;
				_channels.Add(channel, source);
			}

			return source;
		}
	}
}
