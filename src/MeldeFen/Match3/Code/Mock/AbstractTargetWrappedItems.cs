/*
 * Base list of puzzle targets: each entry shows the prefab for the target's type and color and
 * current/required text, and is checked once the current value reaches the amount.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public abstract class AbstractTargetWrappedItems : MyWrappedItems<PuzzleTargetInst>
    {
        protected AbstractTargetWrappedItems()
        {
        }

        protected override GameObject GetGOByTarget(PuzzleTargetInst target)
        {
            return M3Prefabs.Instance.GetGOByTargetTypeInst(target, target.tokenColor);
        }

        protected override string GetTextByTarget(PuzzleTargetInst target)
        {
            // E.g. 3 of 5 collected reads 3/5; the entry is checked at 5 or more.
            return M3Core.Instance.PuzzleValues.GetValue(target.Type, target.tokenColor) + "/" + target.amount;
        }

        protected override bool IsChecked(PuzzleTargetInst target)
        {
            return M3Core.Instance.PuzzleValues.GetValue(target.Type, target.tokenColor) >= target.amount;
        }

    }
}
