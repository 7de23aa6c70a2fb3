/*
 * A toadstool fixed in its cell. The first pop that reaches it, a neighbour's or a bomb's, knocks
 * off its cap (Top) with debris, and no pop removes it. Once every amanita on the board has lost
 * its cap, AmanitaMechanicNode takes them all away after the move.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class AmanitaToken : AbstractToken
    {
        /// <summary>
        /// The cap, a child of the prefab: active until a pop knocks it off.
        /// </summary>
        public GameObject Top;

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
            get { return false; }
        }

        /// <summary>
        /// Only a capped amanita joins a neighbour's pop.
        /// </summary>
        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (Top.activeSelf)
            {
                set.Add(this);
            }
        }

        protected override void OnPop()
        {
            if (!Top.activeSelf)
            {
                return;
            }
            Top.SetActive(false);
            ShowDebrisTween(AbstractMechanicNode<AmanitaMechanicNode>.Instance.Debris);
        }

        public override void Clear()
        {
            base.Clear();
            Top.SetActive(true);
        }
    }
}
