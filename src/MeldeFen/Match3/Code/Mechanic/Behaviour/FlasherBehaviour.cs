/*
 * The flashing part FlasherIntMechanic puts on a simple token. After every move the flasher is
 * queued, and once the board is still it switches its host to the next colour the level allows,
 * so the host may then make a match.
 */
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class FlasherBehaviour : MonoBehaviour, IActivatableMechanic
    {
        private SimpleToken _hostToken;

        /// <summary>
        /// Null for a flasher on a token that is not a simple token, which then does nothing.
        /// </summary>
        public SimpleToken HostToken
        {
            set { _hostToken = value; }
        }

        private void OnEnable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private void OnMoveCompleted(string arg)
        {
            if (_hostToken != null)
            {
                Singleton<M3Core>.Instance.ReadyToActivateTokens.Add(this);
            }
        }

        /// <summary>
        /// A host that left the board, lost its flasher or is held by a mechanic keeps its colour.
        /// </summary>
        public void Activate()
        {
            var core = Singleton<M3Core>.Instance;
            AbstractToken token;
            if (!core.tokens.TryGetValue(_hostToken.Point, out token) || token != _hostToken
                || _hostToken[MECH.Flasher] <= 0 || !_hostToken.IsFree)
            {
                return;
            }

            var colors = AbstractColorToken.ColorList.Take(core.colors).ToList();
            var index = colors.IndexOf(_hostToken.Color);
            _hostToken.Color = colors[(index + 1) % colors.Count];
            core.GoingToPopAttempt.Add(_hostToken);
        }
    }
}
