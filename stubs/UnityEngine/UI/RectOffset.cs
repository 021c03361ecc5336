// Stand-in for UnityEngine.RectOffset: a layout group's padding. The scripts only hand one on, so it holds no sides.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset { }
}
