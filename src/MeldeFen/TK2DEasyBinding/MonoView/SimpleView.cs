using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
    /// <summary>
    /// A view without bindings: its own GameObject, shown and hidden directly.
    /// </summary>
    public class SimpleView : MonoBehaviour
    {
        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
