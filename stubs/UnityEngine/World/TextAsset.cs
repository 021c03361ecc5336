// Stand-in for UnityEngine.TextAsset: text held as loaded.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";

        /// <summary>Blank placeholder: empty text.</summary>
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;
        public override string ToString() => m_Text;
    }
}
