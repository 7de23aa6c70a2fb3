/*
 * A jam jar fixed in its cell. The first pop that reaches it, a neighbour's or a bomb's, fills it
 * and shows the Jam child; the next one takes the filled jar away and counts it toward the JamJar
 * goal.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class JamJarToken : AbstractToken
    {
        /// <summary>
        /// The jam inside, a child of the prefab: shown while the jar is filled.
        /// </summary>
        public GameObject Jam;

        private bool _isFilled;

        public bool IsFilled
        {
            get { return _isFilled; }
            private set
            {
                _isFilled = value;
                Jam.SetActive(value);
            }
        }

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        /// <summary>
        /// Read before OnPop fills the jar, so only a jar that was already filled goes.
        /// </summary>
        public override bool CanBeRemovedByThisPop
        {
            get { return IsFilled; }
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        protected override void OnPop()
        {
            if (!IsFilled)
            {
                IsFilled = true;
                return;
            }
            Core.PuzzleValues.IncTarget(PuzzleTargetType.JamJar, TokenColor.All);
        }

        public override void Clear()
        {
            base.Clear();
            IsFilled = false;
        }
    }
}
