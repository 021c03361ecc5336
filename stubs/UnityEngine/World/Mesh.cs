// Stand-in for UnityEngine.Mesh: vertex, uv and triangle arrays; nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        /// <summary>Blank placeholder: an empty mesh.</summary>
        public Mesh() { }
    }
}
