/*
 * Binds an Action to the Button on the same GameObject, which Init must look up before any Set.
 * Each Set installs one listener that calls the shared static onClickOptional hook first and then
 * the action.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.TK2DEasyBinding.Bindings
{
    public class UnityUIOnClickBinding : tk2dBinding
    {
		private Button button;
		Action currentValue;
		public static Action onClickOptional = null;
		public override void Init()
		{
			button = GetComponent<Button>();
		}
		public override void Set(object value) {
			Set((Action)value);
		}

        public override object Value()
        {
            return currentValue;
        }
        public void Set(Action action)
		{
			// Clearing first keeps a single bound action per button, and it also drops other
			// listeners added from code.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => {
				onClickOptional?.Invoke();
				action();
					}
			);
			currentValue = action;
		}

    }
}
