/*
 * Attaches an Action<tk2dUIScrollbar> to the OnScroll event of the scrollbar on the same object.
 * Each Set first unsubscribes every handler it added earlier, so only the latest one runs. Init
 * must run before Set, since Set uses the cached scrollbar.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using System;
    using System.Collections.Generic;

    public class tk2dOnScrollBinding : tk2dBinding
    {
        private tk2dUIScrollbar scrollbar;
        private Action<tk2dUIScrollbar> currentValue;
        private readonly List<Action<tk2dUIScrollbar>> delegates = new List<Action<tk2dUIScrollbar>>();

        public override void Init()
        {
            scrollbar = GetComponent<tk2dUIScrollbar>();
        }

        public override void Set(object value)
        {
            Set((Action<tk2dUIScrollbar>)value);
        }

        private void Set(Action<tk2dUIScrollbar> action)
        {
            delegates.ForEach(a => scrollbar.OnScroll -= a);
            scrollbar.OnScroll += action;
            delegates.Add(action);
            currentValue = action;
        }
    }
}
