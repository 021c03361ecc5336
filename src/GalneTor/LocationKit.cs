/*
 * Places its GameObject at a chosen screen anchor, such as the centre, an edge midpoint or a
 * corner, using world positions from Native2dScreenUtil. ExecuteInEditMode lets the placement run
 * in the editor as well as in play. The position is set once in Awake, and again after each
 * frame's updates when updateAlways is on.
 */
using UnityEngine;

namespace GalneTor
{
    [ExecuteInEditMode]
    /// <summary>
    /// 定位
    /// </summary>
    public class LocationKit : MonoBehaviour
    {
        public Location location;
        /// <summary>
        /// Turn on when the screen size or camera can change, so the anchor keeps following it each
        /// frame.
        /// </summary>
        public bool updateAlways;
        // Use this for initialization
        void Awake()
        {
            SetPosition();
        }

        /// <summary>
        /// LateUpdate runs after every Update, so this placement wins over any Update that moves
        /// the object in the same frame.
        /// </summary>
        void LateUpdate()
        {
            if (updateAlways)
            {
                SetPosition();
            }
        }

        void SetPosition()
        {
            switch (location)
            {
                case Location.CENTER:
                    transform.position = Native2dScreenUtil.GetScreenCenter();
                    break;
                case Location.TOP:
                    transform.position = Native2dScreenUtil.GetScreenTopCenter();
                    break;
                case Location.BOTTOM:
                    transform.position = Native2dScreenUtil.GetScreenBottomCenter();
                    break;
                case Location.LEFT:
                    transform.position = Native2dScreenUtil.GetScreenMiddleLeft();
                    break;
                case Location.RIGHT:
                    transform.position = Native2dScreenUtil.GetScreenMiddleRight();
                    break;
                case Location.TOP_LEFT:
                    transform.position = Native2dScreenUtil.GetScreenTopLeft();
                    break;
                case Location.TOP_RIGHT:
                    transform.position = Native2dScreenUtil.GetScreenTopRight();
                    break;
                case Location.BOTTOM_LEFT:
                    transform.position = Native2dScreenUtil.GetScreenBottomLeft();
                    break;
                case Location.BOTTOM_RIGHT:
                    transform.position = Native2dScreenUtil.GetScreenBottomRight();
                    break;
                // Any other Location value leaves the position untouched.
                default:

                    break;
            }
        }
    }
}
