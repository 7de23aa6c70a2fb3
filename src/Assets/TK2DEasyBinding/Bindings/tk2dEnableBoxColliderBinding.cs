/*
 * Switches the object's BoxCollider on or off from a bool, flipping the bool first when Inverted
 * is set. Value reports the state actually applied, so with Inverted on, Set(true) disables the
 * collider and Value returns false.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using UnityEngine;

    public class tk2dEnableBoxColliderBinding : tk2dBinding
    {
        private bool currentValue;
        private BoxCollider component;

        public bool Inverted;

        public void Set(bool value)
        {
            if (Inverted)
            {
                value = !value;
            }
            component.enabled = value;
            currentValue = value;
        }

        public override void Init()
        {
            component = gameObject.GetComponent<BoxCollider>();
        }

        public override object Value()
        {
            return currentValue;
        }

        public override void Set(object value)
        {
            Set((bool)value);
        }
    }
}
