/*
 * A jar of bugs: a barrel whose count is its bugs. Each pop opens the lid for one bug, which
 * flies to the Bugs goal and counts toward it; the pop that lets the last bug out takes the jar
 * away.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using DG.Tweening;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class BugsJarToken : AbstractBarrelToken
    {
        public override string Key { get { return "bugs"; } }

        protected override void OnPop()
        {
            base.OnPop();
            Core.PuzzleValues.IncTarget(PuzzleTargetType.Bugs, TokenColor.All);
            BugFlight();
        }

        /// <summary>
        /// The bug leaves from the jar at the goal's depth and grows and shrinks on its way.
        /// </summary>
        private void BugFlight()
        {
            var point = Core.GetFlightTarget(PuzzleTargetType.Bugs);

            var bug = Core.Pool.Spawn(AbstractMechanicNode<BugsMechanicNode>.Instance.Bug);
            var position = transform.position;
            position.z = point.z;
            bug.position = position;

            Core.SoundController.Play(AbstractMechanicNode<BugsMechanicNode>.Instance.LidRemovalSound);
            var seq = DOTween.Sequence();
            var tween = FlightTweens.DOBugFlight(bug, point).OnKill(() => Core.Pool.Despawn(bug));
            seq.Append(tween);
            seq.Join(GetScaleSeq(bug.GetComponent<tk2dSprite>(), tween));
        }
    }
}
