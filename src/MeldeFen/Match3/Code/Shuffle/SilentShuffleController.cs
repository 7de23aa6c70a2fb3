/*
 * Places shuffled tokens instantly with no animation, messages or timing; the start and complete
 * hooks do nothing.
 */
using Assets.MeldeFen.Common.Utils;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Shuffle {
    public class SilentShuffleController : SimpleSingleton<SilentShuffleController>, IShuffleController {
        public void OnShuffleStart() {
        }

        /// <summary>
        /// Snaps the token to the map position of its current grid point.
        /// </summary>
        public void MoveToken(AbstractToken token) {
            token.transform.localPosition = Singleton<M3Core>.Instance.map[token.Point];
        }

        public void OnShuffleComplete() {
        }
    }
}
