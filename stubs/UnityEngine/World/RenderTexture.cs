// Stand-in for UnityEngine.RenderTexture: a pixel buffer (see Texture) that cameras and painters write into,
// and RenderTexture.active, which Texture2D.ReadPixels reads from.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        static RenderTexture() { Host.OnReset += () => active = null; }
        public int depth;

        /// <summary>Blank placeholder.</summary>
        public RenderTexture() : this(2, 2, 0) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            wrapMode = TextureWrapMode.Clamp;
            Allocate(width, height, Color.clear);
        }

        public bool Create() => true;
        public bool IsCreated() => true;
        public void Release() => Fill(Color.clear);
    }
}
