/*
 * Beetles goal. Its icon is the beetle mechanic node's Beetle object, and its board cells are
 * those whose token has a positive Beetle value. Its count is the amount stored for the Beetles
 * kind in the core's target list, or 0 if that list has none.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class BeetlesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Beetles; }
        }

        public override System.Func<object> IconGO
        {
            get { return () => AbstractMechanicNode<BeetleMechanicNode>.Instance.Beetle.gameObject; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            // The query is lazy and reads the core's tokens again each time it is enumerated.
            return Singleton<M3Core>.Instance.tokens.Values.Where(token => token["Beetle"] > 0).Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
       
    }
}
