/*
 * Reads and writes the Value of the tk2dUIScrollbar on this object. The object overload unboxes,
 * so it needs a boxed float, not an int or a double.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dScrollBarBinding : tk2dBinding
    {
        private tk2dUIScrollbar scrollbar;

        public override void Init()
        {
            scrollbar = GetComponent<tk2dUIScrollbar>();
        }

        public override void Set(object value)
        {
            Set((float)value);
        }

        public void Set(float value)
        {
            scrollbar.Value = value;
        }

        public override object Value()
        {
            return scrollbar.Value;
        }
    }
}
