/*
 * A non-interactive block that takes two hits to clear. The first pop lowers its level from 1 to 0
 * and changes the crack sprite. Only after that can neighbour pops reach it and a pop remove it,
 * which credits the IceCubes goal.
 */
using MeldeFen.Match3.Code.Token;

using MeldeFen.Match3.Token;



using System.Collections.Generic;

using System.Linq;

using MeldeFen.Match3.Code.Mechanic.Node;

using MeldeFen.Match3.Code.Core;

using MeldeFen.Match3.Code.Json;

using Gamelogic.Grids;

using DG.Tweening;

using Assets.MeldeFen.Match3;



using Gamelogic.Extensions;



namespace MeldeFen.Match3.Code.Mechanic.Token

{

    public class IceCubeToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget

    {

        public tk2dSprite CrackSprite;



        /// <summary>
        /// Hits left before it can break; it also indexes the crack sprite names, so 1 shows "Ice2"
        /// and 0 shows "Ice1".
        /// </summary>
        private int _level = 1;

        int Level
        {
            get { return _level; }
            set { _level = value; UpdateView(); }
        }
        private void UpdateView()
        {
            CrackSprite.SetSprite(new[] {"Ice1", "Ice2"}[Level]);
        }

        public override bool IsInteractive { get { return false; } }



        public override void Clear()

        {
            base.Clear();

            // Chooses RockCell1, RockCell2 or RockCell3, because Random.Range with ints excludes
            // the upper bound.
            sprite.SetSprite("RockCell" + UnityEngine.Random.Range(1, 4));
            Level = 1;

        }

        public override bool CanBeRemovedByThisPop { get { return Level <= 0; } }



        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)

        {

            // At level 1, neighbour pops pass it by, so the first hit has to come from a direct
            // pop.
            if (Level == 0)

            {

                set.Add(this);

            }

        }



        protected override void OnPop()

        {
            // This pop only cracks the block; CanBeRemovedByThisPop is false while Level is above
            // zero.
            if (Level > 0)
            {
                Level--;
                return;
            }



            Core.SoundController.Play(AbstractMechanicNode<StoneMechanicNode>.Instance.StoneCrack);

            ShowDebrisTween(AbstractMechanicNode<StoneMechanicNode>.Instance.RockDebris);

            Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);

        }





        public PuzzleTargetType PuzzleTargetType { get { return PuzzleTargetType.IceCubes; } }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true);
        }

        public bool CanChangeCollectableNumber { get { return false; } }

    }



}
