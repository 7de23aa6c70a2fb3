/*
 * Click handling for wrapped UI item lists: a click clears the editor selection and selects the
 * clicked item's SelectableUIItem.
 */
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

public abstract class AbstractResponsiveWrappedItems<T> : MyWrappedItems<T>
{
    protected AbstractResponsiveWrappedItems()
    {
    }

    protected override void OnClick(tk2dOnClickBinding binding, GameObject go, T key)
    {
        M3Core.Instance.EditorUtils.ClearSelection();
        var selectable = binding.GetComponent<SelectableUIItem>();
        var element = go.GetComponent<IResponsiveUIElement>();
        // The change action is set before Select; objects without an IResponsiveUIElement keep
        // whatever ChangeValue the selectable already had.
        if (element != null)
        {
            selectable.ChangeValue = element.GetChangeValueAction();
        }
        selectable.Select();

        
    }
}
