/*
 * Editor entry under the BoardItems path that shows the board height next to the height icon. The
 * text is cached, not read live: UpdateValue must be called after the core's height changes. It
 * converts the number to text before refreshing the Height entry, so the refresh reads the new
 * value.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class ResponsiveHeightWrappedItem : AbstractResponsiveWrappedItems<string>
    {
        private readonly Expression <System.Func<object>> _pathExpression = () => M3UIView.BoardItems;
        private const string Key = "Height";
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
            return EditorMechanicNode.Instance.HeightIcon;
        }

        public void UpdateValue()
        {
            _textValue = M3Core.Instance.height.ToString();
            UpdateItem(Key);
        }
    }
}
