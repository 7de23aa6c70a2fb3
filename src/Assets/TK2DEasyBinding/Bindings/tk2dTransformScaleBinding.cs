/*
 * Scales the object evenly in x and y, keeps z at 1, and stores the value in Scale for Value. The
 * object overload takes either a boxed float or a string read with float.Parse, which uses the
 * current culture.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using UnityEngine;

    public class tk2dTransformScaleBinding : tk2dBinding
    {
        public float Scale;

        public void Set(float value)
        {
            gameObject.transform.localScale = new Vector3(value, value, 1f);
            Scale = value;
        }

        public override void Init()
        {
        }

        public override object Value()
        {
            return Scale;
        }

        public override void Set(object value)
        {
            var s = value as string;
            if (s != null)
            {
                Set(float.Parse(s));
            }
            else
            {
                Set((float)value);
            }
        }
    }
}
