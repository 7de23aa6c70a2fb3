/*
 * Pause-menu actions for the match-3 mode. Levels loads "TreeScene"; its callback stops music and
 * clears the match-3 core. Restart runs under a fade-in. It clears the core, stops music, closes
 * the board and closes the pause menu without animation. It then reopens the board, fades out and
 * raises M3RestartEvent.
 */
using System;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Fx;
using Gamelogic.Extensions;
using SimpleAndroidNotifications;

namespace View.PauseViewBahaviour
{
	public class M3PauseViewBehaviour : SimpleSingleton<M3PauseViewBehaviour>, IPauseViewBehaviour
	{
		public event Action M3RestartEvent;
		
		public void OpenLevelsView()
		{
			Fader.Instance.LoadScene("TreeScene", () =>
			{
				AbstractLazySingleton<AudioManager>.Instance.StopAllMusic();
				Singleton<M3Core>.Instance.Clear();
			});
		}

		public void Restart()
		{
			Fader.Instance.FadeIn(() =>
			{
				Singleton<M3Core>.Instance.Clear();
				AbstractLazySingleton<AudioManager>.Instance.StopAllMusic();
				Views.Get<M3BoardViewHandler>().Close();
				// The pause menu is closed without animation because the screen is covered and the
				// board reopens right away.
				Views.Get<PauseViewHandler>().CloseNoAnimation();
				Views.Get<M3BoardViewHandler>().Open();
				Fader.Instance.FadeOut();
				OnM3RestartEvent();
			});
		}

		protected virtual void OnM3RestartEvent()
		{
			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot cause a null invocation.
			Action handler = M3RestartEvent;
			if (handler != null) handler();
		}
	}
}
