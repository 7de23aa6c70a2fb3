/*
 * Holds one click handler at a time for the tk2dUIItem on the same object. Init subscribes Run to
 * OnClick once, and Set replaces the handler instead of adding another.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using System;
    using System.Collections.Generic;

    public class tk2dOnClickBinding : tk2dBinding
    {
        private tk2dUIItem tk2dUiItem;
        private Action currentValue;
        private readonly List<Action> delegates = new List<Action>();

        public override void Init()
        {
            tk2dUiItem = GetComponent<tk2dUIItem>();
            tk2dUiItem.OnClick += Run;
        }

        public override void Set(object value)
        {
            // null clears the handler. An Action<tk2dOnClickBinding> is wrapped so that it
            // receives this binding; any other value must be a plain Action.
            if (value == null)
            {
                delegates.Clear();
                currentValue = null;
                return;
            }

            var action = value as Action<tk2dOnClickBinding>;
            if (action != null)
            {
                Set(action);
                return;
            }

            Set((Action)value);
        }

        public override object Value()
        {
            return currentValue;
        }

        private void Set(Action action)
        {
            delegates.Clear();
            delegates.Add(action);
            currentValue = action;
        }

        private void Set(Action<tk2dOnClickBinding> action)
        {
            delegates.Clear();
            Action wrapper = () => action(this);
            delegates.Add(wrapper);
            currentValue = wrapper;
        }

        private void Run()
        {
            // Runs a copy, so a handler that calls Set during the click does not change the list
            // being looped over.
            var temp = new List<Action>(delegates);
            foreach (var action in temp)
            {
                action();
            }
        }
    }
}
