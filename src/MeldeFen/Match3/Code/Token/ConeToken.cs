/*
 * A cone that joins the pop of any neighbour; each time it pops it plays a crack sound, shows wood
 * debris, counts one toward the Cones goal and refreshes the goal view. GetClampRange reports the
 * number of cones on the board as its lower bound.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Grids;
using UnityEngine;
using Gamelogic.Extensions;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Token
{
    public class ConeToken : AbstractToken, ICollectableMechanic, IClampedCollectable
    {
        /// <summary>
        /// Joins the pop unconditionally, whatever the neighbour's type or colour.
        /// </summary>
        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        protected override void OnPop()
        {
            Core.SoundController.Play(AbstractMechanicNode<ConeMechanicNode>.Instance.CrackSound, 1);
            ShowDebrisTween(AbstractMechanicNode<ConeMechanicNode>.Instance.WoodDebris);
            Core.PuzzleValues.IncTarget(PuzzleTargetType.Cones, TokenColor.All, 1);
            Core.UpdateTargetsView();
        }

        public override void Init(M3Core m3CoreArg)
        {
            base.Init(m3CoreArg);
            InitWithFrequencySetting();
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Cones; }
        }

        public int[] GetClampRange()
        {
            return new[] {Core.tokens.Values.OfType<ConeToken>().Count(), int.MaxValue};
        }
    }
}
