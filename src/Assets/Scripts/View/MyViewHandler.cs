/*
 * Base class for the game's view handlers. It gives them shared access to save data, the current
 * level and the puzzle, and lets them buy and query walkthrough steps. It also provides helpers to
 * kill or run grouped open animations. SetOnClick records every click expression it binds so that
 * UnbindAll can later set each one back to null. AnimationBundle subclasses each supply one tween,
 * run in parallel by ShowOpenAnimation. Each subclass puts its Transform back to a resting state
 * when the sequence is killed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts.Domain;
using State;
using Assets.Scripts.View.Handler;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.View
{
	public abstract class MyViewHandler<T> : AbstractViewHandler<T> where T : MonoAchetype
	{
		/// <summary>
		/// Holds every expression passed through SetOnClick, so UnbindAll can reach the same
		/// bindings.
		/// </summary>
		private List<Expression<Func<object>>> _onClickBindings = new List<Expression<Func<object>>>();

		/// <summary>
		/// Per-level walkthrough progress keyed by levelName. It is read through
		/// InputController.save, not through the save property below.
		/// </summary>
		protected static Dictionary<string, int> solutionOnLevels
		{
			get { return InputController.save.solutionOnLevels; }
		}

		protected static JsonSave save
		{
			get { return AbstractLazySingleton<StateHolder>.Instance.Save; }
		}

		protected static string levelName
		{
			get { return AbstractLazySingleton<Settings>.Instance.GetLevelName(); }
		}

		protected static string baseLevelName
		{
			get { return AbstractLazySingleton<Settings>.Instance.GetBaseLevelName(); }
		}

		protected static JsonPuzzle puzzle
		{
			get { return AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle; }
		}

		protected void print(object obj)
		{
			Debug.Log(obj);
		}

		public virtual void Open()
		{
			OpenSelf();
		}

		/// <summary>
		/// Snaps the scale to 0.7 and bounces it back to 1 over 0.8 seconds. The returned tween can
		/// be chained or killed.
		/// </summary>
		public static Tween ShakeScaleBounce(Transform tr)
		{
			tr.SetScaleXYZ(0.7f, 0.7f, 1f);
			return tr.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBounce);
		}

		public void AddOneWalkthroughStep()
		{
			// A level with no entry starts at 0, so the increment below always has a key to read.
			if (!HasSolution)
				solutionOnLevels.Add(levelName, 0);
			// Clamped to solution.Count plus the non-jumping entity count. For example, with 5
			// solution moves and 3 such entities the counter stops at 8, and further purchases
			// leave it there.
			solutionOnLevels[levelName] = Mathf.Clamp(solutionOnLevels[levelName] + 1, 0,
				puzzle.solution.Count + Singleton<InputController>.Instance.GetNotJumpingMapEntities().Count);
			print("current solution state: " + solutionOnLevels[levelName]);
			Constants.UpdateHintsText();
			// Saved before the analytics calls, so progress is persisted as soon as the counter
			// changes.
			AbstractLazySingleton<StateHolder>.Instance.SaveGame();
			Analytics.GATracker.Instance.LogEvent("In-Game Store", "Purchase", "HopoverWalkthroughStep", 1L);
			// The level number is zero-padded to five digits, so level 42 is logged as "00042".
			Analytics.GATracker.Instance.LogEvent("ItemsUsed", "HopoverWalkthroughStep",
				AbstractLazySingleton<Settings>.Instance.levelNumber.ToString("D5"), 1L);
		}

		public bool HasSolutionAndAlreadyOpened
		{
			get
			{
				// Progress only counts as opened once it passes the non-jumping entity count. With
				// 3 such entities, a counter of 3 gives false and 4 gives true.
				return HasSolution && solutionOnLevels[levelName] >
				       Singleton<InputController>.Instance.GetNotJumpingMapEntities().Count;
			}
		}

		public bool HasSolution
		{
			get { return solutionOnLevels.ContainsKey(levelName); }
		}

		public bool HasSolutionOnStep(int stepNumber)
		{
			return HasSolution && solutionOnLevels[levelName] >= stepNumber;
		}

		public static void ShowWalkthrough()
		{
			InputController controller = Singleton<InputController>.Instance;
			controller.HighlightSolutionStep();
		}

		public static void DoKill(Transform win)
		{
			// GetComponentsInChildren without an argument skips inactive objects, so tweens on
			// hidden sprites or text are not killed here.
			foreach (tk2dBaseSprite sprite in win.GetComponentsInChildren<tk2dBaseSprite>())
			{
				sprite.DOKill();
			}
			foreach (tk2dTextMesh text in win.GetComponentsInChildren<tk2dTextMesh>())
			{
				text.DOKill();
			}
		}

		protected void SetOnClick(Expression<Func<object>> exp, Action action)
		{
			binding.SetOnClick(exp, action);
			_onClickBindings.Add(exp);
		}

		protected void UnbindAll()
		{
			foreach (Expression<Func<object>> exp in _onClickBindings)
			{
				// Passing null as the action clears the handler while leaving the expression in
				// the list.
				binding.SetOnClick(exp, null);
			}
		}

		/// <summary>
		/// Each bundle's Duration is overwritten with the shared duration. The tweens are joined,
		/// so all of them start together.
		/// </summary>
		protected Sequence ShowOpenAnimation(List<AnimationBundle> animationBundles, Action openCallback, float duration = 0.45f)
		{
			Sequence seq = DOTween.Sequence();
			foreach (AnimationBundle bundle in animationBundles)
			{
				bundle.Duration = duration;
				seq.Join(bundle.Tween());
			}
			// The callback runs right away, when the sequence is built, not when the animation
			// ends.
			if (openCallback != null)
				openCallback();
			// Killing the sequence lets every bundle restore its transform, even if the animation
			// was cut short.
			seq.OnKill(() =>
			{
				foreach (AnimationBundle bundle in animationBundles)
				{
					bundle.OnKill();
				}
			});
			return seq;
		}
	}

	/// <summary>
	/// One animated property of a Transform. IsBackward makes Tween snap to the end state first and
	/// animate back to the start.
	/// </summary>
	public abstract class AnimationBundle
	{
		public Transform Transform;
		public float Duration;
		public bool IsBackward;

		public abstract Tween Tween();
		public abstract void OnKill();
	}

	public class YOffsetAnimationBundle : AnimationBundle
	{
		public float Y;
		private float _initY;

		public override Tween Tween()
		{
			// The starting y is captured on each Tween call; OnKill later restores it.
			_initY = Transform.localPosition.y;
			// With y = 10 and Y = 50, forward moves 10 to 60, while backward snaps to 60 and moves
			// back to 10.
			float target = IsBackward ? _initY : Transform.localPosition.y + Y;
			if (IsBackward)
				Transform.SetLocalY(Transform.localPosition.y + Y);
			return Transform.DOLocalMoveY(target, Duration);
		}

		public override void OnKill()
		{
			Transform.SetLocalY(_initY);
		}
	}

	/// <summary>
	/// Forward fades the whole subtree to alpha 0. Backward hides it and fades it in.
	/// </summary>
	public class FadeInAnimationBundle : AnimationBundle
	{
		public bool KeepSpriteValues;
		private Dictionary<tk2dBaseSprite, float> _values;

		public override Tween Tween()
		{
			// Records each sprite's current alpha, inactive ones included, so a later fade-in or
			// restore returns to those values instead of 1.
			if (KeepSpriteValues)
			{
				_values = new Dictionary<tk2dBaseSprite, float>();
				foreach (tk2dBaseSprite sprite in Transform.GetComponentsInChildren<tk2dBaseSprite>(true))
				{
					_values.Add(sprite, sprite.color.a);
				}
			}
			if (IsBackward)
			{
				MakeHidden();
				return DOVisible();
			}
			return DOHide();
		}

		private Tween DOHide()
		{
			return Constants.DOFadeTransform(Transform, 0f, Duration, 0f);
		}

		public override void OnKill()
		{
			// A forward fade ends hidden, so killing it makes the subtree visible again. A
			// backward fade has nothing to undo.
			if (IsBackward)
				return;
			MakeVisible();
		}

		private void MakeVisible()
		{
			foreach (tk2dBaseSprite sprite in Transform.GetComponentsInChildren<tk2dBaseSprite>(true))
			{
				// Text meshes always return to alpha 1; only sprites use the stored alphas.
				float alpha = KeepSpriteValues ? _values[sprite] : 1f;
				Constants.SetAlpha(sprite, alpha);
			}
			foreach (tk2dTextMesh text in Transform.GetComponentsInChildren<tk2dTextMesh>(true))
			{
				Constants.SetAlpha(text, 1f);
			}
		}

		private void MakeHidden()
		{
			foreach (tk2dBaseSprite sprite in Transform.GetComponentsInChildren<tk2dBaseSprite>())
			{
				Constants.SetAlpha(sprite, 0f);
			}
			foreach (tk2dTextMesh text in Transform.GetComponentsInChildren<tk2dTextMesh>())
			{
				Constants.SetAlpha(text, 0f);
			}
		}

		/// <summary>
		/// Sprite and text fades are joined, so they run at the same time and the sequence ends
		/// with the slowest one.
		/// </summary>
		private Sequence DOVisible()
		{
			Sequence seq = DOTween.Sequence();
			foreach (tk2dBaseSprite sprite in Transform.GetComponentsInChildren<tk2dBaseSprite>())
			{
				float alpha = KeepSpriteValues ? _values[sprite] : 1f;
				seq.Join(Constants.Fade(sprite, alpha, Duration, 0f));
			}
			foreach (tk2dTextMesh text in Transform.GetComponentsInChildren<tk2dTextMesh>())
			{
				seq.Join(Constants.Fade(text, 1f, Duration, 0f));
			}
			return seq;
		}
	}

	public class ScaleAnimationBundle : AnimationBundle
	{
		public float Scale;

		public override Tween Tween()
		{
			Vector3 target = new Vector3(Scale, Scale, 1f);
			if (IsBackward)
			{
				// Backward snaps to the Scale size and grows or shrinks back to 1. Forward goes
				// from the current scale to Scale.
				Transform.localScale = target;
				target = Vector3.one;
			}
			return Transform.DOScale(target, Duration);
		}

		public override void OnKill()
		{
			if (IsBackward)
				return;
			// Forward scaling is undone on kill by resetting to unit scale.
			Transform.SetScaleXYZ(1f, 1f, 1f);
		}
	}
}
