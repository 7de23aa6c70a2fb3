/*
 * Turns an assigned tk2dUIDragItem on or off from a bool and reports the last value set. Init does
 * nothing, so Component must be assigned before Set.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dUIDragItemBinding : tk2dBinding
    {
        private bool currentValue;
        public tk2dUIDragItem Component;

        public void Set(bool value)
        {
            Component.enabled = value;
            currentValue = value;
        }

        public override void Init()
        {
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
