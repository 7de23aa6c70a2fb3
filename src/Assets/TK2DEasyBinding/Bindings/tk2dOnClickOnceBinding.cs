namespace Assets.TK2DEasyBinding.Bindings
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The handler fires on the next click only. Run clears the list as it fires, so later clicks do
    /// nothing until Set is called again.
    /// </summary>
    public class tk2dOnClickOnceBinding : tk2dBinding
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
            Set((Action)value);
        }

        public override object Value()
        {
            return currentValue;
        }

        public void Set(Action action)
        {
            delegates.Clear();
            delegates.Add(action);
            currentValue = action;
        }

        private void Run()
        {
            // Runs a copy and clears first, so a handler may call Set during the click to arm the
            // next one.
            var temp = new List<Action>(delegates);
            delegates.Clear();
            foreach (var action in temp)
            {
                action();
            }
        }
    }
}
