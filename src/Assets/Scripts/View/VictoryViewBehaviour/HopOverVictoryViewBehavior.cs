/*
 * Hopover-mode victory behaviour. When Next is clicked, it either leaves the pack or advances to
 * the next puzzle. It plays the crown sound only while a Hopover puzzle is active, and it offers
 * the rate prompt on three fixed levels. One shared instance is exposed through the singleton
 * base.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using Fx;
using UnityEngine;
using DG.Tweening;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Gamelogic.Extensions;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.VictoryViewBehaviour;
using Assets.Scripts.View;
using View;

namespace Assets.Scripts.View.VictoryViewBehaviour
{
    public class HopOverVictoryViewBehavior : SimpleSingleton<HopOverVictoryViewBehavior>, IVictoryViewBehavior
    {
        public void OnClickNext()
        {
            // Ignores the click while in-game actions are disabled, so a click during a transition
            // cannot skip levels.
            if (!InGameMouseHandler.canDoActions)
                return;

            if (Settings.Instance.IsLastLevelInPack(InputController.save))
            {
                // Tweens are killed before the scene switch so none keep running on destroyed
                // objects.
                DOTween.KillAll();
                Constants.BackToHopoverLevelsScene();
            }
            else
            {
                // Closing the victory view first means the fade reveals the freshly loaded puzzle;
                // the load runs inside the 0.2 s fade.
                Views.Get<VictoryViewHandler>().Close();
                var fader = Fader.Instance;
                fader.FadeInOut(Singleton<InputController>.Instance.LoadNextPuzzle, 0.2f);
            }
        }

        public void PlayCrownSound()
        {
            if (StateHolder.Instance.HopoverPuzzle != null)
                AbstractMonoView<BoardViewHandler>.Instance.PlayStar(3);
        }

        public void TryToShowRateUsPrompt()
        {
			string levelName = Settings.Instance.GetLevelName ();
            JsonSave save = InputController.save;

			// Exact matches only; for example, "2-1-1" does not trigger the prompt.
			bool isRateUsLevel = levelName.Equals ("2-1-0") || levelName.Equals ("3-1-0") || levelName.Equals ("4-1-0");
            if (isRateUsLevel && !save.dontAskRateUs)
                Constants.ShowRateUsPrompt();
        }

        public void OnOpen()
        {
        }
    }
}
