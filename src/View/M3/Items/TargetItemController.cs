/*
 * Fills one target row with the target's picture and a localized line whose wording depends on
 * which screen shows it. On the start screen the line gives the required amount, and the check
 * mark is always hidden. On the out-of-moves screen the line shows progress, and the check mark
 * shows once the target is met. TargetItemsController adds nothing to its generic base.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Gamelogic.Extensions;
using Items.Common;

namespace View.M3.Items
{
    public class TargetItemController : ItemController
    {
        public enum TargetItemType
        {
            Start,
            OutOfMoves
        }

        public tk2dTextMesh Text;
        public UnityEngine.GameObject Checked;

        public void Init(PuzzleTargetInst target, TargetItemType type)
        {
            var item = Singleton<M3Prefabs>.Instance.GetGOByTargetTypeInst(target, target.tokenColor);
            M3UIController.SetPrettyPicture(gameObject, item, 1f);

            switch (type) {
                case TargetItemType.Start:
                    SetStartText(target);
                    break;
                case TargetItemType.OutOfMoves:
                    SetOutOfMovesText(target);
                    break;
                default:
                    // Any value outside the two enum members throws instead of leaving the text
                    // unset.
                    throw new System.ArgumentOutOfRangeException("type", type, null);
            }
        }

        private void SetOutOfMovesText(PuzzleTargetInst target) {
            var type = target.Type;
            var puzzleValues = Singleton<M3Core>.Instance.PuzzleValues;
            // The progress value for the text is read with TokenColor.All, while the completion
            // check below uses the target's own color.
            var value = puzzleValues.GetValue(type, MeldeFen.Match3.Token.TokenColor.All);
            string id;

            // TryGetValue leaves id null for a type with no template, so the fallback key below is
            // used.
            Assets.Scripts.View.EvderoM3UIController.OutOfMovesTextTemplates.TryGetValue(type, out id);

            if(string.IsNullOrEmpty(id)) {
                id = "collected_n";
            }

            // Honey templates receive only the required amount; others receive progress then
            // amount. For example, 7 collected of 10 formats with 7 and 10, and the check stays
            // off because 7 is below 10.
            Text.text = type == Assets.MeldeFen.Match3.PuzzleTargetType.Honey ?
                string.Format(State.StateHolder.GetTranslation(id), target.amount) :
                string.Format(State.StateHolder.GetTranslation(id), value, target.amount);

            var complete = Singleton<M3Core>.Instance.PuzzleValues.GetValue(target.Type, target.tokenColor) >= target.amount;
            Checked.SetActive(complete);
        }

        private void SetStartText(PuzzleTargetInst target) {
            string id;

            Assets.Scripts.View.EvderoM3UIController.StartTextTemplates.TryGetValue(target.Type, out id);

            if(string.IsNullOrEmpty(id)) {
                id = "collect_n";
            }

            // Start texts are resolved through Constants' platform-dependent lookup, whereas
            // out-of-moves texts go through StateHolder.GetTranslation.
            Text.text = string.Format(Assets.Scripts.Constants.GetPlatformDependentLocalization(id), target.amount);
            Checked.SetActive(false);
        }
    }

    public class TargetItemsController : ItemsController<TargetItemController>
    {
    }
}
