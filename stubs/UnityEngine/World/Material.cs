// Stand-in for UnityEngine.Material and Shader: a material keeps its colour and the properties set on it by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>Blank placeholder.</summary>
        public Shader() { }
        /// <summary>Every shader exists headless: gives one carrying the name.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        /// <summary>Blank placeholder.</summary>
        public Material() { }
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var v) ? v : null;
    }
}
