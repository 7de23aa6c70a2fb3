/*
 * Shows the ToString of any value on the text mesh of the same object, with null shown as empty
 * text; Value reads the mesh text back.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dTextBinding : tk2dBinding
    {
        protected tk2dTextMesh textMesh;

        public override void Init()
        {
            textMesh = GetComponent<tk2dTextMesh>();
        }

        public override void Set(object value)
        {
            Set(value != null ? value.ToString() : null);
        }

        private void Set(string value)
        {
            textMesh.text = value ?? string.Empty;
        }

        public override object Value()
        {
            return textMesh.text;
        }
    }
}
