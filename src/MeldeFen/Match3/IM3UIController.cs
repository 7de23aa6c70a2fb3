/*
 * Declares the interface through which match-3 play drives its UI. It covers the level name,
 * rainbow meter, step counter, targets and colour texts, and events for win, out of moves, the pop
 * view, pickaxe pops, bombs and the butterfly. It also plays one-shot sounds with pitch changes
 * and exposes two UI transforms.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Puzzle;
using UnityEngine;

namespace MeldeFen.Match3
{
  public interface IM3UIController
  {
	  bool IsPopViewOpen { get; }
	  void SetLevelText(string puzzleName);
	  void SetRainbowValue(int currentRainbowValue, int maxRainbowValue);
	  void SetSteps(int currentStep, int maxSteps);
	  void SetTargetText (System.Collections.Generic.List<PuzzleTargetInst> targets, PuzzleValues values);
		void UpdateColorsText();
		void UpdateColorBonusText();
	  void OnChange();
	  void OnBack();
	  void OnLoad();
	  void Clear();
	  void OnWin();
	  void OnOutOfMoves();
	  void OpenPopView();
	  void OnPopComplete();
	  void PopByPickaxe(Gamelogic.Grids.RectPoint point, System.Action callback);
	  void OnPrepareToKillTwins();
		void UpdateTimeView();
		void UpdateMechanicsView ();
		void HideNextButton();
		void PlayOneShot(AudioClip clip, float scale = 1, float pitchChange = 0);
		void ChangePitch(float pitchChange);
		void ResetPitch();
		void OnButterflyGone();
		void OnBombsReady();
		void OnBombsBlow();
		Transform GetRainbowUIItem();
		Transform GetStepsTarget();
	}
}
