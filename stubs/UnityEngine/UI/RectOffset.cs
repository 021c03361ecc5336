// Stand-in for UnityEngine.RectOffset: padding in pixels on each side (a layout group's padding).
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}
