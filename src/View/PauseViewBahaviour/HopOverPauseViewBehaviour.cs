/*
 * Pause-menu actions for the hop-over puzzle mode. Levels kills every running tween and returns to
 * the levels scene. Restart closes the pause menu and reloads the puzzle under a 0.2 fade.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;

namespace View.PauseViewBahaviour
{
	public class HopOverPauseViewBehaviour : SimpleSingleton<HopOverPauseViewBehaviour>, IPauseViewBehaviour
	{
		public void OpenLevelsView()
		{
			// Kills all DOTween tweens, in every view, before leaving the scene.
			DOTween.KillAll();
			Constants.BackToHopoverLevelsScene();
		}
		
		public void Restart()
		{
			if (!InGameMouseHandler.canDoActions)
				return;
			Views.Get<PauseViewHandler>().Close();
			Fader.Instance.FadeInOut(
				() =>
				{
					// The puzzle is reloaded inside the fade, while the screen is covered.
					Singleton<InputController>.Instance.LoadPuzzle(false);
				},
				0.2f,
				false
				);
		}
	}
}
