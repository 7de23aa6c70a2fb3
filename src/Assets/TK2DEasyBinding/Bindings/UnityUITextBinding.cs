/*
 * Binds a string to the Text component on the same GameObject, which Init looks up; a null value
 * is shown as empty text, so Value then returns an empty string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TK2DEasyBinding.Bindings
{
    public class UnityUITextBinding : tk2dBinding
    {
		private Text textMesh;
        public override void Init()
        {
			textMesh = GetComponent<Text>();
        }
		public override void Set(object value) {
			Set((string)value);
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
