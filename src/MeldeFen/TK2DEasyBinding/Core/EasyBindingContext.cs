/*
 * Names a subtree, so bindings below it with paths starting with "." get Name as a prefix.
 */
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.Core
{
    public class EasyBindingContext : MonoBehaviour
    {
        public string Name;
    }
}
