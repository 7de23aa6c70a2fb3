/*
 * Editor text entry shown beside the colors icon under the UpItems path of the UI view. The
 * binding base asks GetTextByTarget and GetGOByTarget for its key, and both ignore the key because
 * the class serves one entry. UpdateValue stores the text before calling UpdateItem, so the
 * refreshed Colors entry reads the new value.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class ResponsiveColorsWrappedItem : AbstractResponsiveWrappedItems<string>
    {
        private readonly Expression <System.Func<object>> _pathExpression = () => M3UIView.UpItems;
        private const string Key = "Colors";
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
            return EditorMechanicNode.Instance.ColorsIcon;
        }

        public void UpdateValue(string textValue)
        {
            _textValue = textValue;
            UpdateItem(Key);
        }
    }
}
