/*
 * A layered snow token: every neighbour pop includes it, and it is removed on its last Snow layer
 * or by a tractor pop. HasBlackie owns a pooled child named Blackie and is saved and loaded with
 * the token's args.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;

namespace MeldeFen.Match3.Token
{
	/// <summary>
	/// Snow tile that is never interactive. It can carry a "Blackie" child that flies to the
	/// Evdero goal when the snow pops.
	/// </summary>
	public class SnowToken : AbstractToken, ICanUpdateTarget
	{
		private bool _hasBlackie;

		public SnowToken()
		{
		}

		public override bool IsInteractive
		{
			get
			{
				return false;
			}
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			set.Add(this);
		}

		public override void Clear()
		{
			base.Clear();
			// Clearing also returns any Blackie child to the pool.
			HasBlackie = false;
		}

		public bool HasBlackie
		{
			get
			{
				return this._hasBlackie;
			}
			set
			{
				this._hasBlackie = value;
				IPool pool = M3Core.Instance.Pool;
				// False finds the child by name and hands it back to the pool; true spawns one,
				// names it Blackie so it can be found later, and places it just in front of the
				// snow.
				if (!this._hasBlackie)
				{
					var blackie = transform.Find("Blackie");
					if (blackie != null)
					{
						blackie.parent = pool.Transform;
						pool.Despawn(blackie);
					}
				}
				else
				{
					var blackie = pool.Spawn(SnowMechanicNode.Instance.ItemInSnow);
					blackie.name = "Blackie";
					var sprite = blackie.GetComponent<tk2dBaseSprite>();
					// Range(1, 4) picks BlackieInSnow1 to BlackieInSnow3; alpha is reset because
					// the flight fades the sprite out before it returns to the pool.
					sprite.SetSprite("BlackieInSnow" + UnityEngine.Random.Range(1, 4));
					sprite.SetAlpha(1f);
					blackie.parent = transform;
					blackie.ResetScale();
					blackie.localPosition = new UnityEngine.Vector3(0f, 0f, -0.15f);
				}
			}
		}

		public void UpdateSnowView()
		{
			this.GetMechanic<SnowIntMechanic>("Snow").UpdateSnowView();
		}

        public override bool CanBeRemovedByThisPop
        {
            get
            {
                // With Snow at 2 or 3 only a tractor pop removes the token.
                return this["Snow"] <= 1 || popContext.byTractor;
            }
        }

        protected override void LoadArgsImpl(JsonArgs args)
		{
			// Snow is clamped even when args are missing, e.g. 0 becomes 1 and 5 becomes 3.
			this["Snow"] = UnityEngine.Mathf.Clamp(this["Snow"], 1, 3);
			if (args == null || args.flags.IsEmpty())
			{
				return;
			}
			this.HasBlackie = args.flags["HasBlackie"];
			UpdateSnowView();
		}

		public override JsonArgs GetArgs()
		{
			JsonArgs args = base.GetArgs();
			args.flags.Add("HasBlackie", this.HasBlackie);
			return args;
		}

		protected override void OnPop()
		{
			this.BlackieFlight();
		}

		private void BlackieFlight()
		{
			if (!this.HasBlackie)
			{
				return;
			}
			var blackie = transform.Find("Blackie");
			if (blackie == null)
			{
				return;
			}
			// The target is counted and its view refreshed at once, before the Blackie arrives.
			Core.SoundController.Play(CellMechanicNode.Instance.SavedEvdeRoound);
			Core.PuzzleValues.IncTarget(this.PuzzleTargetType, TokenColor.All, 1);
			Core.UpdateTargetsView();
			var seq = DOTween.Sequence();
			// Unparented, the Blackie rises 50 units in 0.3 s, flies to the target in 1.5 s, fades
			// in 0.2 s, and returns to the pool when the sequence is killed.
			blackie.parent = null;
			blackie.SetLocalZ(-5f);
			seq.Append(blackie.DOBlendableLocalMoveBy(new UnityEngine.Vector3(0f, 50f, -5f), 0.3f));
			var point = Core.GetFlightTarget(PuzzleTargetType);
			seq.Append(blackie.DOMove(point, 1.5f).SetEase(Ease.InQuad));
			seq.Append(blackie.GetComponent<tk2dBaseSprite>().DOFade(0f, 0.2f));
			seq.OnKill(() => Core.Pool.Despawn(blackie));
		}

		private PuzzleTargetType PuzzleTargetType
		{
			get
			{
				return PuzzleTargetType.Evdero;
			}
		}

		public void UpdateTarget()
		{
			// In the editor, only a tile that carries a Blackie adds to the Evdero goal.
			if (!this.HasBlackie)
			{
				return;
			}
			M3EditorUtils.UpdateTarget(PuzzleTargetType.Evdero, true, true);
		}

		public bool CanChangeCollectableNumber
		{
			get
			{
				return false;
			}
		}
	}
}
