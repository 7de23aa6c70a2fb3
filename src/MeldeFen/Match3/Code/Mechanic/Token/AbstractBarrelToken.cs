/*
 * Base for fixed, non-interactive barrel tokens that count down as neighbours pop and add one
 * collectable under Key for each pop. Count and MaxCount are shown as "count/max" in CountText
 * whenever either changes. MaxCount falls back to InitCount while unset and is loaded from and
 * saved to the bugsCount argument. The editor's shift actions raise or lower MaxCount and refresh
 * the Bugs puzzle target. A static helper builds the grow-and-shrink scale sequence used by flight
 * effects.
 */
using System.Collections.Generic;
using Gamelogic.Extensions.Algorithms;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Assets.MeldeFen.Match3;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public abstract class AbstractBarrelToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget
    {
        public tk2dTextMesh CountText;

        public int InitCount;

        public abstract string Key { get; }

        private int _maxCount;

        private int _count;

        protected AbstractBarrelToken()
        {

        }

        public PuzzleTargetType PuzzleTargetType { get { return PuzzleTargetType.Bugs; } }

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool CanBeRemovedByThisPop
        {
            // Only a free barrel whose count is 1 or less can be removed by a pop.
            get { return Count <= 1 && IsFree; }
        }

        int Count
        {
            get { return _count; }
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
                // While _maxCount is 0, the getter adopts InitCount, so InitCount 5 gives MaxCount
                // 5.
                if (_maxCount == 0)
                {
                    _maxCount = InitCount;
                }
                return _maxCount;
            }
            private set
            {
                _maxCount = value;
                UpdateTextView();
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Clearing refills the counter, for example back to 5/5.
            Count = MaxCount;
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {

            if (IsFree)
            {
                // A free barrel joins the pop set whenever a neighbour pops, which is how it
                // counts down without being matched.
                set.Add(this);
            }
        }

        protected override void OnPop()
        {
            // At 0 a pop neither decrements nor pays out. Otherwise each pop adds one to
            // Core.Collectables[Key], starting from 0 when the key is absent.
            if (Count <= 0) return;
            Count--;
            
            Debug.Log("ADD COINS");

            int prev;
            Core.Collectables.TryGetValue(Key, out prev);

            Core.Collectables[Key] = prev + 1;
        }

        public override void OnShiftPlus()
        {
            // Max 3 becomes 4, and Count is clamped into 1..4, so 3 stays 3 and an empty barrel is
            // lifted to 1.
            MaxCount = Mathf.Clamp(MaxCount + 1, 1, int.MaxValue);
            Count = Mathf.Clamp(Count, 1, MaxCount);
            UpdateTarget();
        }

        public override void OnShiftMinus()
        {
            // Max never drops below 1, and Count is clamped to the new max, so 4/4 becomes 3/3.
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

        public bool CanChangeCollectableNumber { get { return false; } }

        protected override void LoadArgsImpl(Assets.Scripts.Json.JsonArgs args)
        {
            if (args == null) return;
            // Missing args or an empty int map keep the current counts.
            if (args.ints.IsEmpty()) return;

            MaxCount = args.ints["bugsCount"];
            Count = MaxCount;
        }

        public override Assets.Scripts.Json.JsonArgs GetArgs()
        {
            var args = base.GetArgs();
            args.ints.Add("bugsCount", MaxCount);

            return args;
        }

		void BugFlight()
		{
			var target = new Vector3(0f, 0f, -15f);

            var seq = DOTween.Sequence();

            var bug = Core.Pool.Spawn(MechanicNode<BugsMechanicNode>.Instance.Bug);

            var position = transform.position;
            position.z = target.z;
            bug.position = position;


            // The bug goes back to the pool when the flight tween is killed, including when it
            // completes.
            var flight = FlightTweens.DOBugFlight(bug, target).OnKill(() => Core.Pool.Despawn(bug));
			
			seq.Append(flight);


            var scale = GetScaleSeq(bug.GetComponent<tk2dSprite>(), flight);

            seq.Join(scale);


		}
		
		public static DG.Tweening.Sequence GetScaleSeq(tk2dBaseSprite sprite, DG.Tweening.Tween balloonTweener)
		{
            var initScale = sprite.scale;

			var seq = DOTween.Sequence();

            // Each half lasts half the flight: over a 2 s flight the sprite grows to 1.5 in 1 s
            // and shrinks back to 1 in 1 s. OnKill restores the sprite's original scale.
            seq.Append(sprite.DOScale(new Vector3(1.5f, 1.5f, 1), balloonTweener.Duration()/2f).SetEase(Ease.InFlash));
			seq.Append(sprite.DOScale(Vector3.one, balloonTweener.Duration() / 2f).SetEase(Ease.OutFlash));
			
			seq.OnKill(() =>
			{
				sprite.scale = initScale;
			});

			return seq;
		}
    }
}
