/*
 * Declares victory screen actions: the next button, crown sound and rate prompt.
 */
namespace Assets.Scripts.View.VictoryViewBehaviour
{
	public interface IVictoryViewBehavior
	{
		void OnClickNext();
		void PlayCrownSound();
		void TryToShowRateUsPrompt();
	}
}
