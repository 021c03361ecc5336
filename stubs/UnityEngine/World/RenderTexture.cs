// Stand-in for UnityEngine.RenderTexture: a pixel buffer (see Texture) that cameras and painters write into,
// and RenderTexture.active, which Texture2D.ReadPixels reads from.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        static RenderTexture() { Host.OnReset += () => active = null; }

        /// <summary>Blank placeholder.</summary>
        public RenderTexture() : this(2, 2, 0) { }
        public RenderTexture(int width, int height, int depth)
        {
            wrapMode = TextureWrapMode.Clamp;
            Allocate(width, height, Color.clear);
        }
    }
}
