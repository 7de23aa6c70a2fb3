namespace Assets.TK2DEasyBinding.Bindings
{
    using Core;
    using UnityEngine;

    public class tk2dItemBinding
    {
        public object Item { get; set; }

        public AllBindings Bindings { get; set; }

        public tk2dUILayout GameObject { get; set; }

        /// <summary>
        /// Size is the layout's bounds extent, bMax minus bMin.
        /// </summary>
        public Vector3 Size
        {
            get
            {
                return GameObject.bMax - GameObject.bMin;
            }
        }

        /// <summary>
        /// Pushes the item's public fields to the row's bindings of the same names.
        /// </summary>
        public void SetItem(object item)
        {
            EasyBinding.SetItem(this, item);
        }
    }
}
