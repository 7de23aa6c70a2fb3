// Stand-in for UnityEngine.UI's Text and Button: Text keeps its string; Button's onClick is a UnityEvent.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField] private string m_Content = "";

        public string text { get { return m_Content; } set { m_Content = value; } }
    }

    public class Button : MonoBehaviour
    {
        [SerializeField] private UnityEvent m_Clicked = new UnityEvent();

        public UnityEvent onClick { get { return m_Clicked; } set { m_Clicked = value; } }
    }
}
