/*
 * Base for bound item lists. It places each picture through M3UIController.SetPrettyPicture,
 * passing 0.6, and looks up an entry's child named Sprite by key, returning null when no binding
 * exists for that key.
 */
using MeldeFen.TK2DEasyBinding.Extensions;
using UnityEngine;
using Assets.MeldeFen.Match3;

public abstract class MyWrappedItems<T> : LibWrappedItems<T>
{
    protected override void SetPicture(Assets.TK2DEasyBinding.Bindings.tk2dItemBinding item, GameObject go)
    {
        M3UIController.SetPrettyPicture(item.GameObject.gameObject, go, 0.6f);
    }
    public Transform GetGOByPuzzleTargetType(T puzzleTargetInst)
    {
        Assets.TK2DEasyBinding.Bindings.tk2dItemBinding itemBinding;
        this._itemBindings.TryGetValue(puzzleTargetInst, out itemBinding);
        return itemBinding == null ? null : itemBinding.GameObject.transform.Find("Sprite");
    }
}
