// Stand-in for UnityEngine.UI.Text: a Graphic holding a string, its font and its alignment.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
    }
}
