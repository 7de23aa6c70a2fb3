/*
 * Plays an animated reshuffle. OnShuffleStart builds a fresh sequence and shows a floating notice,
 * MoveToken joins each token's move into that sequence, and OnShuffleComplete appends a final
 * callback. The calls must come in that order, because all three share reshuffleSeq.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using DG.Tweening.Core;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Shuffle {
    public class FxShuffleController : SimpleSingleton<FxShuffleController>, IShuffleController {
        private Sequence reshuffleSeq;

        public void OnShuffleStart() {
            // Set for the whole shuffle; both the final callback and Clear reset it to false.
            Singleton<M3Core>.Instance.disableWaitingForShake = true;

            if (reshuffleSeq != null) reshuffleSeq.Kill();
            reshuffleSeq = DOTween.Sequence();
            // Killing the sequence, by restart or by Clear, resets the field to null.
            reshuffleSeq.OnKill(() => reshuffleSeq = null);

            FxUtils.ShowFloatingText(Singleton<M3Core>.Instance.LocalizationProvider.Get("no_moves_reshuffle"), default(UnityEngine.Vector3), AbstractMechanicNode<CellMechanicNode>.Instance.Text);
        }

        public void MoveToken(AbstractToken freeToken) {
            var core = Singleton<M3Core>.Instance;
            // Join runs every token's move in parallel. The duration scales with
            // simulationDurationPerCell: a value of 0.187 gives 1 second, and 0.0935 gives 0.5
            // seconds.
            reshuffleSeq.Join(freeToken.transform.DOLocalMove(core.map[freeToken.Point], 1f * core.simulationDurationPerCell / 0.187f));
        }

        public void OnShuffleComplete() {
            // Appended after all joined moves, so the flag is lowered only once every token has
            // arrived.
            reshuffleSeq.AppendCallback(() => {
                UnityEngine.MonoBehaviour.print("Reshuffle complete!");
                Singleton<M3Core>.Instance.disableWaitingForShake = false;
                reshuffleSeq = null;
            });
        }

        /// <summary>
        /// Stops an ongoing shuffle at once and lowers the flag, so waiting for shake is no longer
        /// disabled.
        /// </summary>
        public void Clear() {
            if (reshuffleSeq != null) reshuffleSeq.Kill();
            Singleton<M3Core>.Instance.disableWaitingForShake = false;
        }
    }
}
