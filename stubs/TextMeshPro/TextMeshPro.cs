// Stand-in for TextMesh Pro's TextMeshPro component: keeps its text, colour, font size and alignment,
// and draws nothing. Rich-text tags such as <sprite=3> stay in the text as written.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private float m_fontSize = 36;
        [SerializeField] private TextAlignmentOptions m_alignment;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        /// <summary>
        /// The alpha of color.
        /// </summary>
        public float alpha
        {
            get { return m_color.a; }
            set { m_color.a = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_alignment; }
            set { m_alignment = value; }
        }
    }
}
