/*
 * After every completed move, queues the beetle mechanic of each token whose Beetle value is
 * positive, then this node itself, so Activate here runs after the beetles it counts. Activate
 * spawns at most one new beetle per move. It does so only while the field already holds at least
 * one beetle, and only while the count on the field is below both the configured maxOnField and
 * the part of the beetle goal not yet counted.
 */
using System;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class BeetleMechanicNode : MechanicNode<BeetleMechanicNode>, IActivatableMechanic
    {
        [PoolIt(Preload = 10)]
        public Transform Beetle;

        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private void OnMoveCompleted(string source)
        {
            var beetles = M3Core.Instance
                .tokens.Values.Where(token => token["Beetle"] > 0).
                Select(token => token.GetMechanic<BeetleIntMechanic>());

            foreach (var beetle in beetles)
            {
                M3Core.Instance.ReadyToActivateTokens.Add(beetle);
            }
            M3Core.Instance.ReadyToActivateTokens.Add(this);
        }

        public void Activate()
        {
            var m3 = M3Core.Instance;
            var count = m3.tokens.Values.Count(token => token["Beetle"] > 0);
            // With no beetle on the field nothing is spawned, so this path never brings the count
            // up from zero.
            if (count <= 0) return;

            var maxOnField = m3.Mechanics["Beetle"].Values["maxOnField"];
            var beetlesTarget = m3.targets.FirstOrDefault(inst => inst.Type == Assets.MeldeFen.Match3.PuzzleTargetType.Beetles);
            // With no beetle goal no new beetle is added.
            if (beetlesTarget == null) return;
            // Remaining goal is target amount minus beetles already counted: amount 5 with 3
            // counted leaves 2, so with 2 beetles on the field no new one is added.
            var beetlesLeft = beetlesTarget.amount -
                                   m3.PuzzleValues.GetValue(Assets.MeldeFen.Match3.PuzzleTargetType.Beetles, TokenColor.All);

            if (count < maxOnField && count < beetlesLeft)
            {
                var freeTokens = m3.tokens.Values.OfType<SimpleToken>().Where(token => token["Beetle"] == 0).ToList();
                // Shuffling and taking the first element picks one random simple token that does
                // not yet carry a beetle.
                freeTokens.Shuffle();
                if (!freeTokens.IsEmpty())
                {
                    freeTokens[0]["Beetle"] = 1;
                }
            }
        }
    }
}
