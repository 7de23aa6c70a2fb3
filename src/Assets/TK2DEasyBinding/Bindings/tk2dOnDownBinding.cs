/*
 * Subscribes an Action to the tk2dUIItem's OnDown event. Before adding the new handler, each Set
 * first unsubscribes every handler it added earlier, so only the newest one runs.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using System;
    using System.Collections.Generic;

    public class tk2dOnDownBinding : tk2dBinding
    {
        private tk2dUIItem tk2dUiItem;
        private readonly List<Action> delegates = new List<Action>();

        public override void Init()
        {
            tk2dUiItem = GetComponent<tk2dUIItem>();
        }

        public override void Set(object value)
        {
            Set((Action)value);
        }

        public void Set(Action action)
        {
            delegates.ForEach(a => tk2dUiItem.OnDown -= a);
            tk2dUiItem.OnDown += action;
            delegates.Add(action);
        }
    }
}
