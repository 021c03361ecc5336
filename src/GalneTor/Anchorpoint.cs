/*
 * Converts a named screen position into a normalized Vector2 anchor with (0,0) at bottom-left and
 * (1,1) at top-right. GetOffset then scales that anchor against a RectTransform's scaled size,
 * giving the shift from the center to the chosen point.
 */
using UnityEngine;

namespace GalneTor
{
    public class AnchorPoint
    {
        public static Vector2 CENTEN = new Vector2(.5f, .5f);
        public static Vector2 TOP = new Vector2(.5f, 1f);
        public static Vector2 BOTTOM = new Vector2(.5f, 0f);
        public static Vector2 LEFT = new Vector2(0f, .5f);
        public static Vector2 RIGHT = new Vector2(1f, .5f);
        public static Vector2 TOP_LEFT = new Vector2(0f, 1f);
        public static Vector2 TOP_RIGHT = new Vector2(1f, 1f);
        public static Vector2 BOTTOM_LEFT = new Vector2(0f, 0f);
        public static Vector2 BOTTOM_RIGHT = new Vector2(1f, 0f);

        private AnchorPoint () { }

        /// <summary>
        /// Any Location without a case keeps the initial zero vector, the same value as
        /// BOTTOM_LEFT.
        /// </summary>
        public static Vector2 GetAnchor(Location loc)
        {
            Vector2 anchor = Vector2.zero;
            switch (loc)
            {
                case Location.CENTER: anchor = CENTEN; break;
                case Location.TOP: anchor = TOP; break;
                case Location.BOTTOM: anchor = BOTTOM; break;
                case Location.LEFT: anchor = LEFT; break;
                case Location.RIGHT: anchor = RIGHT; break;
                case Location.TOP_LEFT: anchor = TOP_LEFT; break;
                case Location.TOP_RIGHT: anchor = TOP_RIGHT; break;
                case Location.BOTTOM_LEFT: anchor = BOTTOM_LEFT; break;
                case Location.BOTTOM_RIGHT: anchor = BOTTOM_RIGHT; break;
            }

            return anchor;
        }

        /// <summary>
        /// Each axis is the scaled size times (0.5 − anchor). For sizeDelta (100,50), scale 1 and
        /// TOP_LEFT (0,1), the result is (50, −25).
        /// </summary>
        public static Vector2 GetOffset(RectTransform trans, Location loc) {
            Vector2 offset = Vector2.zero;
            Vector2 original = AnchorPoint.CENTEN;
            Vector2 moveAnchor = AnchorPoint.GetAnchor(loc);
            float width = trans.sizeDelta.x * trans.localScale.x;
            float height = trans.sizeDelta.y * trans.localScale.y;

            offset.x = width * (original.x - moveAnchor.x);
            offset.y = height * (original.y - moveAnchor.y);

            return offset;
        }
    }
}
