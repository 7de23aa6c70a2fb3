/*
 * Reads and writes a tk2dUIProgressBar's Value as a float. The object overload unboxes, so the
 * value must be a boxed float, not an int or a double.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dProgressBarBinding : tk2dBinding
    {
        private tk2dUIProgressBar bar;

        public override void Init()
        {
            bar = GetComponent<tk2dUIProgressBar>();
        }

        public override void Set(object value)
        {
            Set((float)value);
        }

        public void Set(float value)
        {
            bar.Value = value;
        }

        public override object Value()
        {
            return bar.Value;
        }
    }
}
