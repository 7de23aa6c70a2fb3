/*
 * Forwards int value changes for one collectable mechanic to the UI controller, pairing the value
 * with the mechanic that was given at construction.
 */
using System;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Mechanic.Token.ResponsiveUI
{
    /// <summary>
    /// Unlike its siblings, this is a plain object rather than a MonoBehaviour, so it is built with
    /// new and given its collectable.
    /// </summary>
    public class TargetResponsiveUIElement : IResponsiveUIElement
    {
        private readonly ICollectableMechanic _collectable;
        public TargetResponsiveUIElement(ICollectableMechanic collectable)
        {
            _collectable = collectable;
        }

        /// <summary>
        /// The singleton is looked up inside the lambda, so it resolves on every invocation rather
        /// than when the delegate is created.
        /// </summary>
        public Action<int> GetChangeValueAction()
        {
            return (value) =>
            {
                Singleton<M3UIController>.Instance.ChangeCollectableValue(_collectable, value);
            };
        }
    }
}
