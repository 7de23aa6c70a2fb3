/*
 * Goal list bound under the Targets path of the UI view. Clicking an entry clears the editor
 * selection, then looks for a collectable mechanic on the clicked object, first directly and then
 * through a holder component. If one is found, it is wrapped in TargetResponsiveUIElement, and
 * that element's change-value action is handed to the entry's SelectableUIItem before the entry is
 * selected.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Mechanic.Token.ResponsiveUI;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;
using ICollectableMechanic = MeldeFen.Match3.Code.Token.ICollectableMechanic;

namespace MeldeFen.Match3.Code.Mock
{
    public class TargetWrappedItems : AbstractTargetWrappedItems
    {
        private readonly System.Linq.Expressions.Expression<System.Func<object>> _pathExpression =
            () => M3UIView.Targets;

        protected override System.Linq.Expressions.Expression<System.Func<object>> PathExpression
        {
            get { return _pathExpression; }
            
        }

        protected override void OnClick(tk2dOnClickBinding binding, GameObject go, PuzzleTargetInst key)
        {
            Singleton<M3Core>.Instance.EditorUtils.ClearSelection();
            // The binding's object must carry a SelectableUIItem, or the assignment below fails.
            var selectableItem = binding.GetComponent<SelectableUIItem>();
            ICollectableMechanic collectable = go.GetComponent<ICollectableMechanic>(); 
            if (collectable == null)
            {
                var collectableHolder = go.GetComponent<MeldeFen.Match3.Code.Mechanic.Token.Collectable.IColleclableHolder>();
                if (collectableHolder != null)
                {
                    collectable = collectableHolder.Collectable;
                }
            }
            // When the object has neither component, the entry stays unselected, but the editor
            // selection has still been cleared.
            if (collectable != null)
            {
                IResponsiveUIElement responsiveUIElement = new TargetResponsiveUIElement(collectable); 
                selectableItem.ChangeValue = responsiveUIElement.GetChangeValueAction();
                selectableItem.Select();
            }
        }
    }
}
