/*
 * Base for components that push one value into a tk2d or Unity component. Init caches the target,
 * Set applies a value, and SetAll passes the same value on to every binding attached with Add as
 * well.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class tk2dBinding : MonoBehaviour
    {
        public string Path;

        public abstract void Init();

        public abstract void Set(object value);

        private readonly List<tk2dBinding> addedBindings = new List<tk2dBinding>();

        public virtual object Value()
        {
            return null;
        }

        public void SetAll(object value)
        {
            Set(value);
            addedBindings.ForEach(binding => binding.Set(value));
        }

        public void Add(tk2dBinding binding)
        {
            addedBindings.Add(binding);
        }
    }
}
