using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;
using System;

namespace GalneTor
{
    public class Helper : Singleton<Helper>
    {
        private Helper()
        {
        }

        /// <summary>
        /// Sets the size of the rect transform.
        /// </summary>
        /// <param name="trans">Trans.</param>
        /// <param name="newSize">New size.</param>
        public void SetRectTransformSize(RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            Vector2 deltaSize = newSize - oldSize;
            // Splits the size change by pivot so the pivot point stays in place. For example,
            // width 100 to 140 with pivot x 0.5 moves offsetMin.x by -20 and offsetMax.x by +20.
            trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
            trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
        }

        /// <summary>
        /// Gets the UVs.
        /// </summary>
        /// <returns>The UVs.</returns>
        /// <param name="sprite">Sprite.</param>
        public Rect getUVs(Sprite sprite)
        {
            var rect = sprite.rect;
            // Converts pixel coordinates into 0–1 UV space; for example, x 64 in a 256-wide
            // texture gives 0.25.
            rect.x /= sprite.texture.width;
            rect.width /= sprite.texture.width;
            rect.y /= sprite.texture.height;
            rect.height /= sprite.texture.height;
            return rect;
        }

        /// <summary>
        /// Converts Hex to a Color32 value.
        /// </summary>
        /// <remarks>
        /// Hex values are expected as "#RRGGBB" or "#RRGGBBAA" with the leading '#' optional.
        /// If no alpha value is included, the alpha will default to 255. If the string is shorter than 6 characters, magenta will be returned.
        /// </remarks>
        /// <returns>The to color.</returns>
        /// <param name="hex">Hex.</param>
        public Color32 HexToColor(string hex)
        {
            // Removes every '#', not only a leading one.
            hex = hex.Replace("#", string.Empty);

            if (hex.Length < 6)
            {
                return Color.magenta;
            }

            byte r, g, b, a = 255;
            r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            // Alpha is read only when the length is exactly 8. Other lengths keep 255 and ignore
            // characters after the sixth.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            }

            return new Color32(r, g, b, a);
        }

        IEnumerator CaptureByRect(Rect mRect, System.Action<Texture2D> callback = null)
        {
            // ReadPixels must run after rendering finishes, so the capture waits for the end of
            // the frame.
            yield return new WaitForEndOfFrame();
            Texture2D mTexture = new Texture2D((int)mRect.width, (int)mRect.height,TextureFormat.RGB24,false);
            mTexture.ReadPixels(mRect, 0, 0);
            mTexture.Apply();
            if (null != callback)
                callback(mTexture);
        }
    }
}
