/*
 * Implements the board's UI callbacks for the match-three core. It turns core state such as moves,
 * the level timer, rainbow charge and targets into labels and tweens, and opens the matching views
 * on a win, on running out of moves and on failure. State is shared through singletons, chiefly
 * M3Core for level data and InputController.save, which OnWin, AddReward and OnPopComplete change
 * and then persist through StateHolder. The pickaxe runs in order: OpenPopView toggles the cell
 * popup, PopByPickaxe animates the hit and calls back, and OnPopComplete charges for it.
 */
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code.Puzzle;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Domain;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Pickaxe;
using Assets.Scripts.View.VictoryViewBehaviour;
using Assets.MeldeFen.Common.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using State;
using System;
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Token;
using MeldeFen.Match3.Utils;
using View.MonoView;
using Random = UnityEngine.Random;
using Analytics;
using MeldeFen.Match3;
using Object = UnityEngine.Object;

namespace Assets.Scripts.View
{
    public class EvderoM3UIController : IM3UIController
    {
        /// <summary>
        /// Translation keys per target kind for the start text, and below for colour names and the
        /// out-of-moves progress line; kinds without an entry have no key here.
        /// </summary>
        public static Dictionary<PuzzleTargetType, string> StartTextTemplates = new Dictionary<PuzzleTargetType, string>()
        {
            {PuzzleTargetType.Evdero, "save_n_evdero"},
            {PuzzleTargetType.Tiles, "collect_n_golds"},
            {PuzzleTargetType.Nuts, "collect_n_gold_nuggets"},
            {PuzzleTargetType.Eggs, "save_n_eggs"},
            {PuzzleTargetType.CollectTokens, "collect_n"},
            {PuzzleTargetType.Cones, "collect_n"},
            {PuzzleTargetType.Treasures, "collect_n"},
            {PuzzleTargetType.Butterfly, "collect_n"},
            {PuzzleTargetType.Honey, "remove_n"},
        };
        public static Dictionary<TokenColor, string> ColorsPluralsGenetive = new Dictionary<TokenColor, string>()
        {
            {TokenColor.Red, "color_plural_genetive_red"},
            {TokenColor.Yellow, "color_plural_genetive_yellow"},
            {TokenColor.Green, "color_plural_genetive_green"},
            {TokenColor.Blue, "color_plural_genetive_blue"},
            {TokenColor.Purple, "color_plural_genetive_purple"},
        };
        public static Dictionary<PuzzleTargetType, string> OutOfMovesTextTemplates = new Dictionary<PuzzleTargetType, string>()
        {
            {PuzzleTargetType.Evdero, "saved_n"},
            {PuzzleTargetType.Eggs, "saved_n"},
            {PuzzleTargetType.Tiles, "collected_n"},
            {PuzzleTargetType.Nuts, "collected_n"},
            {PuzzleTargetType.CollectTokens, "collected_n"},
            {PuzzleTargetType.Cones, "collected_n"},
            {PuzzleTargetType.Treasures, "collected_n"},
            {PuzzleTargetType.Butterfly, "collected_n"},
            {PuzzleTargetType.Honey, "left_n"},
        };

        public bool IsPopViewOpen
        {
            get
            {
                var m3ChooseCellViewHandler = Views.Get<M3ChooseCellViewHandler>();
                return m3ChooseCellViewHandler.IsVisible;
            }
        }

        public bool CanListenHotKeys
        {
            get { return Application.isEditor; }
        }

        #region behaviour

        public void SetLevelText(string puzzleName)
        {
        }

        /// <summary>
        /// Tweens the bar over one second toward current over max, computed in float so integer
        /// division does not cut it to 0; 3 of 12 slides the bar to 0.25.
        /// </summary>
        public void SetRainbowValue(int currentRainbowValue, int maxRainbowValue)
        {
            tk2dUIProgressBar bar =
                EasySingleton<EasyBinding>.Instance.GameObject(() => M3BoardView.Rainbow).GetComponent<tk2dUIProgressBar>();

            float dst = (float)currentRainbowValue/maxRainbowValue;
            DOTween.To(() => bar.Value, x => bar.Value = x, dst, 1f);
        }

        /// <summary>
        /// Shows moves left, so step 7 of 25 shows 18; timed levels skip this because the same
        /// label then shows the clock from UpdateTimeView.
        /// </summary>
        public void SetSteps(int currentStep, int maxSteps)
        {
            if (Singleton<M3Core>.Instance.maxTime > 0)
            {
                return;
            }

            EasySingleton<EasyBinding>.Instance.SetText(() => M3BoardView.Steps,
                (maxSteps - currentStep).ToString());
        }

        /// <summary>
        /// Only the target list is used; values is ignored.
        /// </summary>
        public void SetTargetText(
            List<PuzzleTargetInst> targets,
            PuzzleValues values)
        {
            Singleton<M3Core>.Instance.UITargets.UpdateItems(targets);
        }

        public void UpdateColorsText()
        {
        }

        public void UpdateColorBonusText()
        {
        }


        public void OnChange()
        {
        }

        public void Clear()
        {
            Singleton<M3Core>.Instance.UITargets.Clear();
        }

        public void OnBack()
        {
        }

        public void OnLoad()
        {
            Views.Get<M3BoardViewHandler>().ShowTopPanel();
        }

        /// <summary>
        /// Applies the win: a life back capped at 5, the next puzzle index and one meta star, then
        /// analytics, a save, the victory view set to three stars, a fixed 10-coin reward and the
        /// star flight.
        /// </summary>
        public void OnWin()
        {
            InputController.save.lives = Mathf.Clamp(InputController.save.lives + 1, 0, 5);
            InputController.save.currentM3Puzzle++;
            InputController.save.MetaStars += 1;

            int levelNumber = Singleton<M3Core>.Instance.GetLevelNumber();
            int attemtsCount;
            // TryGetValue leaves a counter at 0 when the level has no entry.
            InputController.save.attempts.TryGetValue(levelNumber.ToString(), out attemtsCount);
            int spentHintsCount;
            InputController.save.spentHints.TryGetValue(levelNumber.ToString(), out spentHintsCount);
            int iapConversionHint;
            InputController.save.iapConversions.TryGetValue(levelNumber.ToString(), out iapConversionHint);

            if (!Application.isEditor)
            {
                // Scales the share of failed attempts to 0..1000: 4 attempts give 3*1000/4 = 750,
                // and a first-try win gives 0.
                long difficult = (long)((float)((attemtsCount - 1) * 1000) / attemtsCount);
                string eventCategory = "Balance";

                // D5 pads level 42 to 00042.
                string label = levelNumber.ToString("D5");
                GATracker.Instance.LogEvent(eventCategory, "Difficulty", label, difficult);
                GATracker.Instance.LogEvent(eventCategory, "Attempts", label, attemtsCount);
                GATracker.Instance.LogEvent(eventCategory, "Conversion", label, spentHintsCount);
                GATracker.Instance.LogEvent(eventCategory, "IAPConversion", label, iapConversionHint);
            }
            
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            AbstractLazySingleton<StateHolder>.Instance.UpdateLocalNotification();

            Views.Get<M3BoardViewHandler>().HideTopPanel();

            VictoryViewHandler victoryViewHandler = Views.Get<VictoryViewHandler>();
            victoryViewHandler.Open(new VictoryViewArgs
            {
                amount = 3,
                currentStar = 3,
                forceCrown = true,
            }, SimpleSingleton<M3VictoryViewBehavior>.Instance);
            
            int coinAmount = 10;

            AddReward(coinAmount, 0);
            ShowMetaStarAppearance();
        }

        /// <summary>
        /// Spawns a copy of the meta star on the victory plate. After a 1 s delay it falls 500
        /// units while growing from 0.3 to full size over 2 s, holds 0.5 s, then fades out while
        /// moving toward world (0,100,0) over 1 s, and is destroyed when the sequence is killed.
        /// </summary>
        private static void ShowMetaStarAppearance()
        {
            tk2dSprite star = Object.Instantiate(AbstractMonoView<M3BoardViewHandler>.Instance.MetaStar,
                AbstractMonoView<VictoryViewHandler>.Instance.VictoryPlate);

            star.transform.SetLocalXYZ(0f, 0f, 0f);
            star.scale = Vector3.one*0.3f;

            Sequence sequence = DOTween.Sequence();
            var time = 2f;
            sequence.SetDelay(1f);
            sequence.Append(star.transform.DOLocalMoveY(-500, time));
            sequence.Join(star.DOScale(Vector3.one, time));
            sequence.AppendInterval(0.5f);
            sequence.Append(star.DOFade(0, time/2));
            sequence.Join(star.transform.DOMove(Vector3.up*100, time/2));
            sequence.OnKill(() => MonoBehaviour.Destroy(star.gameObject));
        }

        public void OnOutOfMoves()
        {
            Views.Get<M3OutOfMovesViewHandler>().Open();
        }

		/// <summary>
		/// Adds hints at once, shows the gold counter for 2 s, and runs its number from the old
		/// coin total to the new one. Only then are the coins added and saved, so RunNumbers reads
		/// the old total first.
		/// </summary>
		private void AddReward(int coinsAmount, int hintsAmount)
		{
		    JsonSave save = InputController.save;
            save.AddHints(hintsAmount);

		    Views.Get<BoardResourcesViewHandler>().Open(450, "IconGold", () => save.coins);
			Views.Get<BoardResourcesViewHandler>().Close(2f);

			ShopViewHandler.RunNumbers(save.coins, save.coins + coinsAmount,
			    EasySingleton<EasyBinding>.Instance.bindings.Get("BoardResourcesView.Amount").GetComponent<tk2dTextMesh>(),
			    1, 1);

			save.coins += coinsAmount;
			AbstractLazySingleton<StateHolder>.Instance.SaveGame();

            Vector3 to = AbstractMonoView<BoardResourcesViewHandler>.Instance.M3CoinsTarget.position;
			// Coin icons fly from near screen centre to the counter's coin target; hint icons
			// start from the lower left toward the same target and are skipped when no hints were
			// given.
			AbstractMonoView<ResourceEmitterView>.Instance.EmitResources(new Vector3(0, 0, -10), to, "Coins", coinsAmount, false, false, () => {});

            if (hintsAmount <= 0)
            {
                return;
            }

			AbstractMonoView<ResourceEmitterView>.Instance.EmitResources(new Vector3(-350, -350, -10), to, "Hints", hintsAmount, false, false, () => { });
		}

        

        public void OpenPopView()
        {
            if (IsPopViewOpen)
            {
                Views.Get<M3ChooseCellViewHandler>().Close();
            }
            else
            {
                Views.Get<M3ChooseCellViewHandler>().Open();
            }
        }

        /// <summary>
        /// Charges one pickaxe use: the clamp's upper bound is the old count, so the count drops by
        /// one and never below zero, and the level's spent-hints counter grows by the cost.
        /// </summary>
        public void OnPopComplete()
        {
            InputController.save.pickaxes = Mathf.Clamp(InputController.save.pickaxes - 1, 0, InputController.save.pickaxes);
            // 7.0 / 1.5 is about 4.67, which rounds to 5.
            int cost = (int) Math.Round((7.0/1.5));

            AbstractLazySingleton<StateHolder>.Instance.Save.IncSpentHints(Singleton<M3Core>.Instance.GetLevelNumber(), cost);
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();

            Views.Get<M3BoardViewHandler>().UpdatePickaxeCount();

            GATracker.Instance.LogEvent(
                "ItemsUsed", 
                "UsePickaxe", 
                Singleton<M3Core>.Instance.GetLevelNumber().ToString("D5"), 
                1
            );
        }

        /// <summary>
        /// Puts a new pickaxe on the chosen cell's world position at z = -5, starts its hit and
        /// invokes the callback 0.7 s later; the popup closes at once without waiting for that
        /// delay.
        /// </summary>
        public void PopByPickaxe(RectPoint point, Action callback)
        {
            PickaxeController pickaxe = Object.Instantiate(AbstractMonoView<M3BoardViewHandler>.Instance.Pickaxe);

            Vector3 pos = Singleton<M3Core>.Instance.map[point];

            pickaxe.Hit();
            pickaxe.transform.position = new Vector3(pos.x, pos.y, -5);

            var sequence = DOTween.Sequence();
            sequence.AppendInterval(0.7f);
            sequence.AppendCallback(() => callback.Invoke());

            Views.Get<M3ChooseCellViewHandler>().Close();
        }

        public void OnPrepareToKillTwins()
        {
            Views.Get<BoardResourcesViewHandler>().Clear();
        }

        /// <summary>
        /// On timed levels, adds the remaining seconds to DateTime.MinValue and formats its minute
        /// and second fields, so 95.5 s left shows 01:35; once time is past the limit, the label
        /// keeps its last value.
        /// </summary>
        public void UpdateTimeView()
        {
            if (Singleton<M3Core>.Instance.maxTime <= 0)
            {
                return;
            }

            DateTime timeTracker = DateTime.MinValue;

            float secondsLeft = Singleton<M3Core>.Instance.maxTime - Singleton<M3Core>.Instance.currentTime;

            if (secondsLeft < 0)
            {
                return;
            }

            timeTracker = timeTracker.AddSeconds(secondsLeft);

            EasySingleton<EasyBinding>.Instance.SetText(() => M3BoardView.Steps, timeTracker.ToString("mm:ss"));
        }

        public void UpdateMechanicsView()
        {
        }

        public void HideNextButton()
        {
        }

        public void ChangePitch(float pitchChange)
        {
        }

        public void ResetPitch()
        {
        }

        /// <summary>
        /// Returns the target's UI slot position moved 5 units along -z, or Vector3.zero when the
        /// target has no slot.
        /// </summary>
        public Vector3 GetFlightTarget(PuzzleTargetInst puzzleTargetInst)
        {
            Transform slot = Singleton<M3Core>.Instance.UITargets.GetGOByPuzzleTargetType(puzzleTargetInst);

            Vector3 flightTarget = Vector3.zero;

            if (slot != null)
            {
                flightTarget = slot.transform.position + new Vector3(0f, 0f, -5f);
            }

            return flightTarget;
        }

        public Transform GetRainbowUIItem()
        {
            return AbstractMonoView<M3BoardViewHandler>.Instance.Crystal;
        }

        public Transform GetStepsTarget()
        {
            return AbstractMonoView<M3BoardViewHandler>.Instance.MovesTarget;
        }

        /// <summary>
        /// pitchChange is accepted but not passed on.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float scale, float pitchChange = 0f)
        {
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(clip, scale);
        }

        #endregion

        #region behaviourFromM3Griid
        /// <summary>
        /// Butterfly and bomb failures each open the try-again view in their own variant.
        /// </summary>
        public void OnButterflyGone()
        {
            Views.Get<M3TryAgainViewHandler>().OpenWithBalloon();
        }

        public void OnBombsReady()
        {
        }

        public void OnBombsBlow()
        {
            Views.Get<M3TryAgainViewHandler>().OpenWithBombs();
        }
        #endregion
    }
}
