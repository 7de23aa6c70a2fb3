/*
 * Text entry under the UpItems path. Its icon is fetched from M3Prefabs by the same RainbowToken
 * key used to refresh it. UpdateValue stores the text before UpdateItem runs, so the refreshed
 * entry shows the new value.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

public class ResponsiveRainbowWrappedItem : AbstractResponsiveWrappedItems<string>
{
    private readonly Expression <System.Func<object>> _pathExpression = () => M3UIView.UpItems;
    private const string Key = "RainbowToken";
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
        return M3Prefabs.Instance.GetGOByName(Key);
    }

    public void UpdateValue(string textValue)
    {
        _textValue = textValue;
        UpdateItem(Key);
    }
}
