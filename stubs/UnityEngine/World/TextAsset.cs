// Stand-in for UnityEngine.TextAsset: text (or bytes) held as loaded.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";

        /// <summary>Blank placeholder: empty text.</summary>
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;
        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }
}
