/*
 * Tracks progress per goal type and colour, together with completion, failure and bomb flags for
 * the current puzzle. IncTarget creates or raises an entry, caps it at the goal's required amount,
 * and refreshes the goal view. GetValue reads entries back.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Puzzle {
    public class PuzzleValues {
        /// <summary>
        /// Holds at most one entry per type and colour pair that IncTarget has created.
        /// </summary>
        private readonly List<PuzzleTarget> _list = new List<PuzzleTarget>();
        public bool IsComplete;
        public bool IsFailed;
        public bool AllBombsCleared;

        /// <summary>
        /// Passing TokenColor.All matches the first entry of that type whatever its colour. A new
        /// entry is created only when no entry matches.
        /// </summary>
        public void IncTarget(PuzzleTargetType puzzleTargetType, TokenColor tokenColor = TokenColor.All, int value = 1) {
            var puzzleTarget = _list.Find(t => t.type == puzzleTargetType && (tokenColor == TokenColor.All || t.tokenColor == tokenColor));

            if (puzzleTarget == null) {
                puzzleTarget = new PuzzleTarget {type = puzzleTargetType, tokenColor = tokenColor};
                _list.Add(puzzleTarget);
            }

            puzzleTarget.amount += value;

            // Caps progress at the required amount. If the goal needs 10 and progress is 9, adding
            // 3 gives 12, which is set back to 10. A missing goal, or one whose amount is zero or
            // less, leaves progress uncapped.
            var targetInst = Singleton<M3Core>.Instance.GetPuzzleTargetInstByType(puzzleTargetType, tokenColor);
            if (targetInst != null && targetInst.amount > 0 && puzzleTarget.amount > targetInst.amount) {
                puzzleTarget.amount = targetInst.amount;
            }

            // The view is refreshed on every call, even when the value was already at its cap.
            Singleton<M3Core>.Instance.UpdateTargetsView();
        }

        /// <summary>
        /// Returns 0 when nothing has been recorded for the type and colour. With TokenColor.All it
        /// returns the first entry of that type.
        /// </summary>
        public int GetValue(PuzzleTargetType type, TokenColor tokenColor = TokenColor.All) {
            var target = _list.Find(t => t.type == type && (tokenColor == TokenColor.All || t.tokenColor == tokenColor));
            return target == null ? 0 : target.amount;
        }

        public void SetFailed() {
            IsFailed = true;
        }

        /// <summary>
        /// True once either flag is set. Neither flag is cleared anywhere in this class.
        /// </summary>
        public bool IsCompleteOrFailed {
            get { return IsComplete || IsFailed; }
        }
    }
}
