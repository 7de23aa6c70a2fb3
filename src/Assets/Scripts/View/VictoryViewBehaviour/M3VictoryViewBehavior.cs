/*
 * Match-3 victory behaviour. Next either returns to the tree scene once every puzzle is done, or
 * clears the board and moves on. Moving on goes through a subscriber event or the start view, and
 * it can show an interstitial ad. Opening the view saves the game, and the rate prompt appears on
 * every level whose number is a multiple of 17.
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
using Assets.Scripts.View;
using View;
using View.MonoView;

namespace Assets.Scripts.View.VictoryViewBehaviour
{
    public class M3VictoryViewBehavior : SimpleSingleton<M3VictoryViewBehavior>, IVictoryViewBehavior
    {
        public void OnClickNext()
        {
            M3BoardViewHandler boardView = Views.Get<M3BoardViewHandler>();
            // The next puzzle name is set before the end check, so it is advanced even when the
            // scene then switches away.
            boardView.m3Core.puzzleName = boardView.m3Core.EditorUtils.GetNextName();

            JsonSave save = StateHolder.Instance.Save;
            // Passing the total of match-3 puzzles (the last one won) returns to the tree scene.
            if (save.currentM3Puzzle > StateHolder.Instance.Index.totalM3Puzzles)
            {
                DOTween.KillAll();
                Fader.Instance.LoadScene(Constants.TreeScene);
            }
            else
            {
                M3Core.Instance.Clear();
                // A subscriber replaces the default behaviour: when any handler is attached, the
                // start view is not opened here.
                if (M3VictoryClickNextEvent != null)
                    M3VictoryClickNextEvent();
                else
                    boardView.OpenStartView();

                boardView.HidePiggyBank();
                Views.Get<VictoryViewHandler>().Close();
                AbstractLazySingleton<AudioManager>.Instance.SmoothStopAllMusic();
                // Ads show when the played count is an exact multiple of the interval, including
                // zero.
                if (save.playedM3Games % Constants.InterstitialIntervalM3 == 0)
                    SimpleSingleton<Ads.AdMob>.Instance.ShowInterstitial();
            }
        }

        public event System.Action M3VictoryClickNextEvent;

        public void PlayCrownSound()
        {
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(AbstractMonoView<M3BoardViewHandler>.Instance.M3Victory, 0.4f);
        }

        public void TryToShowRateUsPrompt()
        {
            M3BoardViewHandler boardView = Views.Get<M3BoardViewHandler>();
            string puzzleName = boardView.m3Core.puzzleName;
            // The level number is the second '-' separated segment; for a name with middle segment
            // 34, 34 % 17 == 0 so the prompt is offered.
            int levelNumber = int.Parse(puzzleName.Split('-')[1]);
            bool showRatePromt = levelNumber % 17 == 0;
            if (showRatePromt && !AbstractLazySingleton<StateHolder>.Instance.Save.dontAskRateUs)
                Constants.ShowRateUsPrompt();
        }

        public void OnOpen()
        {
            // Saves as soon as the victory view opens, so progress is stored even if the player
            // quits from it.
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }
    }
}
