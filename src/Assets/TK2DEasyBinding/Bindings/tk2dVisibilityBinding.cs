/*
 * Shows or hides its own GameObject from a bool, optionally inverted. currentValue stores the
 * active state actually applied, so Value inverts it back and returns the bool the caller passed.
 */
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dVisibilityBinding : tk2dBinding
    {
		public bool Inverted;
		bool currentValue;
        public void Set(bool value)
        {
            if (Inverted)
            {
                value = !value;
            }
			base.gameObject.SetActive(value);
            currentValue = value;
        }
        public override void Init()
        {
        }
        public override object Value()
        {

            if (Inverted)
            {
                return !currentValue;
            }
            return currentValue;
            
        }

        public override void Set(object value) {
			// A value that is not a boxed bool fails the cast with InvalidCastException.
			Set((bool)value);
		}
    }
}
