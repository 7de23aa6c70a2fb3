using System;
using System.Linq.Expressions;
using Assets.Scripts.View;
using MeldeFen.Match3.Code.Mock;

namespace View.M3
{
    /// <summary>
    /// The goal list of the game's board, one row a goal in M3BoardView.Targets.
    /// </summary>
    public class InGameTargetWrappedItems : AbstractTargetWrappedItems
    {
        private readonly Expression<Func<object>> _pathExpression = () => M3BoardView.Targets;

        protected override Expression<Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }
    }
}
