// Stand-in for DOTween's plug-in options (DG.Tweening.Plugins.Options): the snapping option of the vector and
// float shortcuts, which rounds the values a tween sets to whole numbers.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        /// <summary>
        /// No axisConstraint field here, unlike DOTween's.
        /// </summary>
        public bool snapping;

        public Vector3 Apply(Vector3 v) => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        public float Apply(float v) => snapping ? (float)Math.Round(v) : v;
    }
}
