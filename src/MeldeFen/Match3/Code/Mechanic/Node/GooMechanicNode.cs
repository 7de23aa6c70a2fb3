/*
 * Holds the pooled prefabs for the goo mechanic and, while enabled, listens to the core's
 * move-completed event. After each move it takes the first free honey token in the core's token
 * map and queues it for activation, so at most one honey token is queued per move.
 */
using System.Linq;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class GooMechanicNode : MechanicNode<GooMechanicNode>
    {
        [PoolIt(Preload = 25)]
        public Transform[] GooBorders;

        [PoolIt(Preload = 10)]
        public Transform[] GooRightInCorners;

        [PoolIt(Preload = 16)]
        public Transform[] GooOutCorners;

        [PoolIt]
        public Transform Debris;

        [PoolIt(Preload = 20)]
        public AbstractToken JarToken;

        [PoolIt(Preload = 30)]
        public AbstractToken Token;

        public GameObject Goo;

        private static void OnMoveCompleted(string arg)
        {
            // FirstOrDefault returns null when no token is a free HoneyToken, and then nothing is
            // queued; the dictionary's enumeration order decides which honey token is taken.
            var honey =
                Singleton<M3Core>.Instance.tokens.Values.FirstOrDefault(t =>
                    t is HoneyToken && t.IsFree) as HoneyToken;
            if (honey != null)
            {
                Singleton<M3Core>.Instance.ReadyToActivateTokens.Add(honey);
            }
        }

        void OnEnable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }
    }
}
