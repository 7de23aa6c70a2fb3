/*
 * A multi-cell tray token that counts down as it is popped and feeds the TrayItems target. When
 * added to the model it fills the other visible cells of its 2x2 footprint with TrayTokenPart
 * tokens bound to it, and empties them when removed. Each pop, direct or relayed by a part, lowers
 * Count once per pop context, adds one to the target and flies a bug to it. Editor shift actions
 * and ChangeValue resize MaxCount, which is saved as trayCount.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class TrayToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget, ICanChangeContent
	{
		public tk2dTextMesh CountText;
		public TrayTokenPart tokenPart;
		public Transform Center;
		private int _maxCount = 10;
		private int _count;
		/// <summary>
		/// Footprint size in cells, counted from Point towards larger X and Y.
		/// </summary>
		private RectPoint _size = new RectPoint(2, 2);
		private readonly HashSet<TrayTokenPart> _area = new HashSet<TrayTokenPart>();
		public PuzzleTargetType PuzzleTargetType
		{
			get
			{
				return PuzzleTargetType.TrayItems;
			}
		}
		private void OnEnable()
		{
			OnRemovedFromModelEvent += OnRemoved;
			OnAddedToModelEvent += OnAdded;
		}

		private void OnAdded()
		{
			UpdateArea();
		}

		private void OnRemoved()
		{
			UpdateArea(true);
		}

		private void OnDisable()
		{
			OnRemovedFromModelEvent -= OnRemoved;
			OnAddedToModelEvent -= OnAdded;
		}

		public override bool IsFixed
		{
			get
			{
				return true;
			}
		}

		public override bool IsInteractive
		{
			get
			{
				return false;
			}
		}

		public override bool CanBeRemovedByThisPop
		{
			get
			{
				// Removable only on its last count (1 or less) and while IsFree holds.
				return Count <= 1 && IsFree;
			}
		}

		int Count
		{
			get
			{
				return _count;
			}
			set
			{
				_count = value;
				UpdateTextView();
			}
		}

		public int MaxCount
		{
			get
			{
				return _maxCount;
			}
			private set
			{
				this._maxCount = value;
				this.UpdateTextView();
			}
		}

		public override void Clear()
		{
			base.Clear();
			Count = MaxCount;
		}

		private void UpdateArea(bool onlyClear = false)
		{
			// Every existing, visible footprint cell except Point is emptied and, unless
			// onlyClear, given a new part bound to this tray; with Point (3,5) these are (3,6),
			// (4,5) and (4,6).
			_area.Clear();
			for (var i = Point.X; i < Point.X + _size.X; i++)
			{
				for (var j = Point.Y; j < Point.Y + _size.Y; j++)
				{
					var point = new RectPoint(i, j);
					if (point == Point)
						continue;
					if (!Core.Cells.ContainsKey(point) || !Core.Cells[point].IsVisible)
						continue;
					Core.RemoveByPoint(point);
					if (onlyClear) 
						continue;
					var part = (TrayTokenPart)Core.AddByPoint(point, tokenPart);
					part.Init(this);
					_area.Add(part);
				}
			}
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			if (IsFree)
				set.Add(this);
		}

		public void PartPop(M3Core.PopContext context)
		{
			PopImpl(context);
		}

		protected override void OnPop()
		{
			PopImpl(popContext);
		}

		/// <summary>
		/// A pop context equal to the last one handled is skipped, so a pop reaching the tray
		/// directly and through parts counts once.
		/// </summary>
		private M3Core.PopContext lastPopContext;

		private void PopImpl(M3Core.PopContext context)
		{
            if (lastPopContext == context)
				return;
			lastPopContext = context;
			// An empty tray ignores further pops, so Count stays at zero or above.
			if (Count <= 0) return;
			Count--;
			Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All);
			BugFlight();
		}

		public override void OnShiftPlus()
		{
			// MaxCount stays at least 1 and Count is clamped into 1..MaxCount: 3/5 grows to 3/6,
			// and 5/5 shrinks to 4/4.
			MaxCount = Mathf.Clamp(MaxCount + 1, 1, int.MaxValue);
			Count = Mathf.Clamp(Count, 1, MaxCount);
			UpdateTarget();
		}

		public override void OnShiftMinus()
		{
			MaxCount = Mathf.Clamp(MaxCount - 1, 1, int.MaxValue);
			Count = Mathf.Clamp(Count, 1, MaxCount);
			UpdateTarget();
		}

		private void UpdateTextView()
		{
			CountText.text = Count + "/" + MaxCount;
		}

		public void UpdateTarget()
		{
			M3EditorUtils.UpdateTarget(PuzzleTargetType, true, true);
		}

		public bool CanChangeCollectableNumber
		{
			get
			{
				return false;
			}
		}

		public List<RectPoint> AllPoints
		{
			get
			{
				var points = _area.Select(part => part.Point).ToList();
				points.Add(Point);
				return points;
			}
		}

		protected override void LoadArgsImpl(JsonArgs args)
		{
			// Missing or empty int args keep the defaults; otherwise the tray starts full at the
			// saved trayCount.
			if (args == null || args.ints.IsEmpty())
			{
				return;
			}
			MaxCount = args.ints["trayCount"];
			Count = MaxCount;
		}

		public override JsonArgs GetArgs()
		{
			JsonArgs args = base.GetArgs();
			// Only MaxCount is saved, since loading always refills the tray.
			args.ints.Add("trayCount", MaxCount);
			return args;
		}
        #region bug flight

        private void BugFlight()
        {
            // The bug starts at Center but takes the target's Z; its scale sequence runs alongside
            // the flight, and killing the flight returns it to the pool.
            var seq = DOTween.Sequence();

            var point = Core.GetFlightTarget(PuzzleTargetType);

            Transform bug = Core.Pool.Spawn(TrayMechanicNode.Instance.TrayBug);
            var position = Center.position;
            position.z = point.z;
            bug.position = position;

            Core.SoundController.Play(BugsMechanicNode.Instance.LidRemovalSound);
            var tween = FlightTweens.DOBugFlight(bug, point).OnKill(() => Core.Pool.Despawn(bug));
            seq.Append(tween);
            var scaleSeq = GetScaleSeq(bug.GetComponent<tk2dSprite>(), tween);
            seq.Join(scaleSeq);
        }

        public static Sequence GetScaleSeq(tk2dBaseSprite sprite, Tween balloonTweener)
        {
            var initScale = sprite.scale;
            var seq = DOTween.Sequence();
            // Each scale step takes half the flight's duration, up to 1.5 then back to 1, so a 1
            // second flight gives two 0.5 second steps; killing restores the starting scale.
            seq.Append(sprite.DOScale(new Vector3(1.5f, 1.5f, 1), balloonTweener.Duration(true) / 2).SetEase(Ease.InFlash));
            seq.Append(sprite.DOScale(Vector3.one, balloonTweener.Duration(true) / 2).SetEase(Ease.OutFlash));
            seq.OnKill(() => sprite.scale = initScale);
            return seq;
        }
        #endregion
        public void ChangeValue(int value)
		{
			// Only the sign counts: positive adds one to MaxCount, negative removes one, zero does
			// nothing.
			if (value > 0)
				OnShiftPlus();
			else if (value < 0)
				OnShiftMinus();
		}
	}

}
