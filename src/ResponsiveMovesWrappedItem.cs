/*
 * Text entry under the UpItems path, shown with the moves-left icon. Both getters ignore the key
 * because the class serves one entry. UpdateValue stores the text before UpdateItem refreshes the
 * Moves entry, so the new value is read.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

public class ResponsiveMovesWrappedItem : AbstractResponsiveWrappedItems<string>
{
    private readonly Expression <System.Func<object>> _pathExpression = () => M3UIView.UpItems;
    private const string Key = "Moves";
    private string _textValue;

    protected override Expression<System.Func<object>> PathExpression
    {
        get { return _pathExpression; }
    }

    protected override string GetTextByTarget(string key)
    {
        return _textValue;
    }

    protected override GameObject GetGOByTarget(string key)
    {
        return EditorMechanicNode.Instance.MovesLeftIcon;
    }

    public void UpdateValue(string textValue)
    {
        _textValue = textValue;
        UpdateItem(Key);
    }
}
