// Stand-in for UnityEngine.Font (an asset a Text names; nothing is rendered) and the UnityEngine.TextAnchor enum.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object
    {
        /// <summary>Blank placeholder, as Resources.Load gives for an unregistered path.</summary>
        public Font() { }
    }
}
